namespace gardenor.lims.adminpanel.Enums;

/// <summary>
/// How a doctor's financial disclosure is given; the code names only NotDisclosure, the value of
/// doctors that come from GLAB.
/// </summary>
public enum FinancialDisclosureTypeEnum
{
    NotDisclosure
}
