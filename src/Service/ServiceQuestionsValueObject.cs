namespace gardenor.lims.adminpanel.Service;

/// <summary>
/// A question asked when the service is ordered.
/// </summary>
public record ServiceQuestionsValueObject(Guid QuestionId, string QuestionName);
