// Stand-in for GLAB's anti-corruption analysis service (GARDENOR.LIS.AntiCorruption.Services
// .IAntiCorruptionServiceService), another service of the product that no registry serves: it keeps
// GLAB's analyses and the default price plan's prices in memory, and maps each analysis it adds to
// its service through the service mapping stand-in.
using System.Collections.Concurrent;
using FluentResults;
using GARDENOR.LIS.AntiCorruption.DTOs.AnalysisMapping;
using GARDENOR.LIS.AntiCorruption.DTOs.ExternalServiceMapping;
using Volo.Abp.DependencyInjection;

namespace GARDENOR.LIS.AntiCorruption.DTOs.AnalysisMapping
{
    public class AddExternalServiceDto
    {
        public Guid ServiceId { get; set; }

        public string ServiceCode { get; set; }

        public string ServiceName { get; set; }

        public string ServiceHisCode { get; set; }

        public int AnalysisType { get; set; }

        public bool IsPrintable { get; set; }

        public bool IsProfile { get; set; }

        public bool IsActive { get; set; }

        public List<Guid>? ChildServiceIds { get; set; }

        public string? ChildAnalysisNames { get; set; }
    }

    public class UpdateExternalServiceDto : AddExternalServiceDto
    {
    }

    public class AddExternalServiceResultDto
    {
        public int LisAnalysisId { get; set; }
    }
}

namespace GARDENOR.LIS.AntiCorruption.DTOs.ExternalServiceMapping
{
    public class SyncDefaultPricePlanPricesDto
    {
        public List<DefaultPricePlanServicePriceDto> Services { get; set; } = new();
    }

    public class DefaultPricePlanServicePriceDto
    {
        public Guid ServiceId { get; set; }

        public decimal PatientPrice { get; set; }
    }

    public class SyncDefaultPricePlanPricesResultDto
    {
        public int Added { get; set; }

        public int Updated { get; set; }

        public int Skipped { get; set; }
    }
}

namespace GARDENOR.LIS.AntiCorruption.Services
{
    public interface IAntiCorruptionServiceService
    {
        Task<Result<AddExternalServiceResultDto>> AddServiceAsync(AddExternalServiceDto input);

        Task<Result> UpdateAsync(UpdateExternalServiceDto input);

        Task<Result<SyncDefaultPricePlanPricesResultDto>> SyncDefaultPricePlanPricesAsync(SyncDefaultPricePlanPricesDto input);
    }

    public class AntiCorruptionServiceService : IAntiCorruptionServiceService, ISingletonDependency
    {
        private readonly IExternalServiceMappingAppService ServiceMapping;
        private readonly ConcurrentDictionary<Guid, (int LisAnalysisId, AddExternalServiceDto Analysis)> Analyses = new();
        private readonly ConcurrentDictionary<Guid, decimal> DefaultPrices = new();

        // Ids go on from the clock (seconds since 2024), so a restarted stand-in does not hand out again
        // the ids that services kept from its last run.
        private int LastLisAnalysisId = (int)(DateTime.UtcNow - new DateTime(2024, 1, 1)).TotalSeconds;

        public AntiCorruptionServiceService(IExternalServiceMappingAppService serviceMapping)
        {
            ServiceMapping = serviceMapping;
        }

        // A service added again keeps its analysis id; a new one gets the next id.
        public async Task<Result<AddExternalServiceResultDto>> AddServiceAsync(AddExternalServiceDto input)
        {
            var analysis = Analyses.AddOrUpdate(input.ServiceId,
                _ => (Interlocked.Increment(ref LastLisAnalysisId), input),
                (_, stored) => (stored.LisAnalysisId, input));
            var mapped = await ServiceMapping.AddServiceAsync(new ExternalServiceMappingDto
            {
                ExternalServiceId = input.ServiceId,
                ExternalServiceCode = analysis.LisAnalysisId.ToString(),
                LisAnalysisId = analysis.LisAnalysisId,
                LisAnalysisHisCode = input.ServiceHisCode
            });
            return mapped.IsFailed
                ? Result.Fail<AddExternalServiceResultDto>(mapped.Errors)
                : Result.Ok(new AddExternalServiceResultDto { LisAnalysisId = analysis.LisAnalysisId });
        }

        // An analysis not added here before is added with the next id.
        public async Task<Result> UpdateAsync(UpdateExternalServiceDto input) => (await AddServiceAsync(input)).ToResult();

        public Task<Result<SyncDefaultPricePlanPricesResultDto>> SyncDefaultPricePlanPricesAsync(SyncDefaultPricePlanPricesDto input)
        {
            var result = new SyncDefaultPricePlanPricesResultDto();
            foreach (var line in input.Services)
            {
                if (!DefaultPrices.TryGetValue(line.ServiceId, out var price))
                {
                    result.Added++;
                }
                else if (price != line.PatientPrice)
                {
                    result.Updated++;
                }
                else
                {
                    result.Skipped++;
                }

                DefaultPrices[line.ServiceId] = line.PatientPrice;
            }

            return Task.FromResult(Result.Ok(result));
        }
    }
}
