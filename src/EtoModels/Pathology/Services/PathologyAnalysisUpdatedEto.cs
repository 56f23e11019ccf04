namespace gardenor.lims.adminpanel.EtoModels.Pathology.Services;

/// <summary>
/// Sent to the pathology service when a pathology analysis is changed here.
/// </summary>
public class PathologyAnalysisUpdatedEto
{
    public string Code { get; set; }

    public string HISCode { get; set; }

    public string Name { get; set; }

    public bool IsActive { get; set; }

    public bool FromPathology { get; set; }
}
