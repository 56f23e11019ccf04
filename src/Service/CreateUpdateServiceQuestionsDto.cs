/*
 * Input for one question attached to a service: its id and name.
 */
namespace gardenor.lims.adminpanel.Service;

public class CreateUpdateServiceQuestionsDto
{
    public Guid QuestionId { get; set; }

    public string QuestionName { get; set; }
}
