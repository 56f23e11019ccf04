using gardenor.lims.adminpanel.Enums;

namespace GARDENOR.LIS.GLABSync.Model.Events;

/// <summary>
/// GLAB sync's event for an analysis changed in GLAB. This is adminpanel's own copy of the
/// contract, kept here because AnalysisType is adminpanel's ServiceTypeEnum.
/// </summary>
public class GlabUpdateAnalysisEto
{
    public int AnalysisId { get; set; }

    public string AnalysisName { get; set; }

    public string HISCode { get; set; }

    public ServiceTypeEnum AnalysisType { get; set; }

    public List<int> ChildAnalyses { get; set; } = new();

    public bool IsActive { get; set; }

    public bool IsPrintable { get; set; }

    public bool IsProfile { get; set; }

    public string TenantName { get; set; }
}
