namespace GARDENOR.LIS.GLABSync.Model.Events;

/// <summary>
/// GLAB sync's event for analyses deleted in GLAB. This is adminpanel's own copy of the contract,
/// beside the create and update events whose AnalysisType is adminpanel's ServiceTypeEnum.
/// </summary>
public class GlabDeletedAnalysisEto
{
    public List<int> AnalysisIdList { get; set; } = new();

    public string TenantName { get; set; }
}
