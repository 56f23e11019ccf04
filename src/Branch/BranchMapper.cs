/*
 * Converts branch domain objects into the DTOs the admin panel returns. It also turns edit and
 * list-filter DTOs into argument objects for the next layer, and converts working-time lists
 * between text and time values. ToBranchDto is the entry point for reads. It hands each nested
 * value object and child entity to the smaller mappers in the Value Objects region, and testing
 * units in turn map their own users. The two working-time helpers take the same BranchWorkingTimes
 * list: one parses its text into TimeSpan tuples and the other serializes it to compact JSON.
 */
using gardenor.lims.adminpanel.Args.Branch;
using gardenor.lims.adminpanel.Branch.TestingUnit;
using Newtonsoft.Json;

namespace gardenor.lims.adminpanel.Branch;

/***************************************************************
  ***************************************************************
     ***************************************************************
        Map Extensions
     ***************************************************************
  ***************************************************************
 ***************************************************************/

public static class BranchMapper
{
    /// <summary>
    /// Builds the full read model by position, so the argument order must match the BranchDto
    /// constructor. Region is dereferenced without a null check and every collection is enumerated,
    /// so all of them must be non-null; an empty collection yields an empty list. Insurance
    /// provider and default coverage plan stay null when absent.
    /// </summary>
    public static BranchDto ToBranchDto(this BranchEntity source)
    {
        return new BranchDto(
            source.Id,
            source.BranchCode,
            source.Name,
            source.Address,
            source.Latitude,
            source.Longitude,
            source.ActiveStatus,
            source.LinkToAllPricePlans,
            source.Region.ToBranchRegionDto(),
            source.InsuranceProvider is not null ? source.InsuranceProvider.ToBranchInsuranceProviderDto() : null,
            source.CoveragePlan is not null ? source.CoveragePlan.ToBranchCoveragePlanDto() : null,
            source.AdditionalInfo.Select(x => x.ToBranchAdditionalInfoDto()).ToList(),
            source.WorkingTimes.Select(x => x.ToBranchWorkingTimeDto()).ToList(),
            source.TestingUnits.Select(x => x.ToBranchTestingUnitDto()).ToList(),
            source.HISLocations.Select(x => x.ToBranchHISLocationDto()).ToList(),
            source.CoveragePlans.Select(x => x.ToBranchLinkedCoveragePlanDto()).ToList()
        );
    }

    /// <summary>
    /// Prefills an edit form from the entity with only the editable scalars; Id, BranchCode and the
    /// child collections are left out. The region is flattened into five fields. The optional
    /// provider and plan use null propagation, so a missing one leaves both its id and its name
    /// null.
    /// </summary>
    public static UpdateBranchDto ToUpdateBranchDto(this BranchEntity source)
    {
        return new UpdateBranchDto
        {
            Name = source.Name,
            Address = source.Address,
            Longitude = source.Longitude,
            Latitude = source.Latitude,
            ActiveStatus = source.ActiveStatus,
            LinkToAllPricePlans = source.LinkToAllPricePlans,
            RegionId = source.Region.RegionId,
            RegionName = source.Region.RegionName,
            CityName = source.Region.CityName,
            StateName = source.Region.StateName,
            CountryName = source.Region.CountryName,
            InsuranceProviderId = source.InsuranceProvider?.InsuranceProviderId,
            InsuranceProviderName = source.InsuranceProvider?.InsuranceProviderName,
            CoveragePlanId = source.CoveragePlan?.CoveragePlanId,
            CoveragePlanName = source.CoveragePlan?.CovreagePlanName
        };
    }

    /// <summary>
    /// Copies the edit DTO to the update arguments field for field. A property added to one side
    /// must also be added here, or its value is dropped on the way through.
    /// </summary>
    public static UpdateBranchArgs ToUpdateBranchArgs(this UpdateBranchDto source)
    {
        return new UpdateBranchArgs
        {
            Name = source.Name,
            Address = source.Address,
            Longitude = source.Longitude,
            Latitude = source.Latitude,
            ActiveStatus = source.ActiveStatus,
            LinkToAllPricePlans = source.LinkToAllPricePlans,
            RegionId = source.RegionId,
            RegionName = source.RegionName,
            CityName = source.CityName,
            StateName = source.StateName,
            CountryName = source.CountryName,
            InsuranceProviderId = source.InsuranceProviderId,
            InsuranceProviderName = source.InsuranceProviderName,
            CoveragePlanId = source.CoveragePlanId,
            CoveragePlanName = source.CoveragePlanName
        };
    }

    #region Value Objects

    public static BranchRegionDto ToBranchRegionDto(this BranchRegionValueObject source)
    {
        return new BranchRegionDto(source.RegionId, source.RegionName, source.CityName, source.StateName,
            source.CountryName);
    }

    public static BranchCoveragePlanDto ToBranchCoveragePlanDto(this BrancheDefaultCoveragePlanValueObject source)
    {
        return new BranchCoveragePlanDto(source.CoveragePlanId, source.CovreagePlanName);
    }

    public static BranchLinkedCoveragePlanDto ToBranchLinkedCoveragePlanDto(this BranchCoveragePlanValueObject source)
    {
        return new BranchLinkedCoveragePlanDto(source.CoveragePlanId, source.CoveragePlanName, source.InsuranceProviderId,
            source.InsuranceProviderName);
    }

    public static BranchInsuranceProviderDto ToBranchInsuranceProviderDto(
        this BrancheDefaultInsuranceProviderValueObject source)
    {
        return new BranchInsuranceProviderDto(source.InsuranceProviderId, source.InsuranceProviderName);
    }

    public static BranchAdditionalInfoDto ToBranchAdditionalInfoDto(this BranchAdditionalInfoValueObject source)
    {
        return new BranchAdditionalInfoDto(source.BranchId, source.BranchCode,
            source.AdditionalInfoTypeId, source.AdditionalInfoTypeName,
            source.AdditionalInfoValue, source.ValidationRegex, source.Obligatoriness);
    }

    /// <summary>
    /// Start and End are written as zero-padded hours and minutes with an escaped colon, so 8 h 30
    /// min becomes "08:30" and any seconds are dropped.
    /// </summary>
    public static BranchWorkingTimeDto ToBranchWorkingTimeDto(this BranchWorkingTimeValueObject source)
    {
        return new BranchWorkingTimeDto(
            source.BranchId, source.BranchCode, source.Day, source.Start.ToString(@"hh\:mm"),
            source.End.ToString(@"hh\:mm")
        );
    }

    /// <summary>
    /// Each testing unit carries its users, and each user is mapped through
    /// ToBranchTestingUnitUserDto.
    /// </summary>
    public static BranchTestingUnitDto ToBranchTestingUnitDto(this BranchTestingUnitEntity source)
    {
        return new BranchTestingUnitDto(source.BranchId, source.Id, source.Name,
            source.TestingUnitUsers.Select(x => x.ToBranchTestingUnitUserDto()).ToList()
        );
    }

    public static BranchHISLocationDto ToBranchHISLocationDto(this BranchHISLocationsEntity source)
    {
        return new BranchHISLocationDto(
            source.BranchId,
            source.Id,
            source.HISLocationName,
            source.Priority
        );
    }
    
    public static BranchUserDto ToBranchUserDto(this BranchUserValueObject source)
    {
        return new BranchUserDto(
            source.BranchId,
            source.UserId,
            source.UserName
        );
    }

    public static BranchTestingUnitUserDto ToBranchTestingUnitUserDto(this BranchTestingUnitUserValueObject source)
    {
        return new BranchTestingUnitUserDto(
            source.TestingUnitId,
            source.UserId,
            source.UserName
        );
    }

    #endregion


    #region Filter Operator

    /// <summary>
    /// Copies every list filter criterion across unchanged, including the id lists for branches,
    /// testing units and HIS locations.
    /// </summary>
    public static BranchCreateFilteredQueryArgs ToBranchCreateFilteredQueryArgs(this BranchGetListDto source)
    {
        return new BranchCreateFilteredQueryArgs()
        {
            BranchIds = source.BranchIds,
            BranchCode = source.BranchCode,
            Name = source.Name,
            Address = source.Address,
            ActiveStatus = source.ActiveStatus,
            LinkToAllPricePlans = source.LinkToAllPricePlans,
            RegionId = source.RegionId,
            RegionName = source.RegionName,
            InsuranceProviderId = source.InsuranceProviderId,
            InsuranceProviderName = source.InsuranceProviderName,
            CovergePlanId = source.CovergePlanId,
            CovergePlanName = source.CovergePlanName,
            CityName = source.CityName,
            StateName = source.StateName,
            CountryName = source.CountryName,
            TestingUnitIds = source.TestingUnitIds,
            HISLocationIds = source.HISLocationIds
        };
    }

    #endregion

    /// <summary>
    /// Parses each entry's Start and End text with TimeSpan.TryParse and keeps the input order and
    /// count; Day is passed through as is. Text that does not parse becomes TimeSpan.Zero instead
    /// of throwing, so "08:30" gives 08:30:00 while "abc" gives 00:00:00.
    /// </summary>
    public static List<(byte day, TimeSpan start, TimeSpan end)> ToBranchWorkingTimes(
        this List<BranchWorkingTimes> branchWorkingTimes)
    {
        return branchWorkingTimes
            .Select(bt =>
            {
                var startParsed = TimeSpan.TryParse(bt.Start, out var start);
                var endParsed = TimeSpan.TryParse(bt.End, out var end);
                return (bt.Day, startParsed ? start : TimeSpan.Zero, endParsed ? end : TimeSpan.Zero);
            })
            .ToList();
    }

    /// <summary>
    /// Null or empty input returns null rather than "[]". Otherwise each entry becomes an object
    /// with the short keys d, s and e, and Start and End are written as the original text without
    /// parsing. For example, day 1 from "08:00" to "17:00" gives [{"d":1,"s":"08:00","e":"17:00"}].
    /// </summary>
    public static string? ToWorkingDaysText(this List<BranchWorkingTimes>? workingTimes)
    {
        if (workingTimes == null || workingTimes.Count == 0)
            return null;

        var dtos = workingTimes.Select(
            wt => new
            {
                d = wt.Day, s = wt.Start, e = wt.End
            }).ToList();

        return JsonConvert.SerializeObject(dtos);
    }
}
