/*
 * One question entry of an updated service: the question id and name.
 */
namespace gardenor.lims.adminpanel.Args.Service;

public class UpdateServiceQuestionsArgs
{
    public Guid QuestionId { get; set; }

    public string QuestionName { get; set; }
}
