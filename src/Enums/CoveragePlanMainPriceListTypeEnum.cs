namespace gardenor.lims.adminpanel.Enums;

/// <summary>
/// Which of a coverage plan's three price lists a priced service came from. The mapper names the
/// first three, the Excel export the last three, so each pair shares a value.
/// </summary>
public enum CoveragePlanMainPriceListTypeEnum
{
    Parent = 1,
    Complementary = 2,
    LastComplementary = 3,
    ParentPriceList = Parent,
    ComplementaryPriceList = Complementary,
    LastComplementaryPriceList = LastComplementary
}
