/*
 * One question entry of a new service: the question id and name.
 */
namespace gardenor.lims.adminpanel.Args.Service;

public class CreateServiceQuestionsArgs
{
    public Guid QuestionId { get; set; }

    public string QuestionName { get; set; }
}
