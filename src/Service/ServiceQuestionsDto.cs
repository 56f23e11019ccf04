/*
 * Output shape of one question on a service: its id and name, set by the constructor.
 */
namespace gardenor.lims.adminpanel.Service;

public class ServiceQuestionsDto
{
    public Guid QuestionId { get; set; }

    public string QuestionName { get; set; }

    public ServiceQuestionsDto(Guid questionId, string questionName)
    {
        QuestionId = questionId;
        QuestionName = questionName;
    }
}
