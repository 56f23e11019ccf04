// Stand-in for GLAB's anti-corruption service mapping (GARDENOR.LIS.AntiCorruption.Services
// .IExternalServiceMappingAppService), another service of the product that no registry serves: it
// keeps which GLAB analysis each adminpanel service is, in memory.
using System.Collections.Concurrent;
using FluentResults;
using GARDENOR.LIS.AntiCorruption.DTOs.ExternalServiceMapping;
using Volo.Abp.DependencyInjection;

namespace GARDENOR.LIS.AntiCorruption.DTOs.ExternalServiceMapping
{
    public class ExternalServiceMappingDto
    {
        public Guid ExternalServiceId { get; set; }

        public string ExternalServiceCode { get; set; }

        public int LisAnalysisId { get; set; }

        public string LisAnalysisHisCode { get; set; }
    }
}

namespace GARDENOR.LIS.AntiCorruption.Services
{
    public interface IExternalServiceMappingAppService
    {
        Task<Result<ExternalServiceMappingDto?>> GetByLisAnalysisIdAsync(int lisAnalysisId);

        Task<Result> AddServiceAsync(ExternalServiceMappingDto input);

        Task<Result> DeleteByExternalServiceIdAsync(Guid externalServiceId);
    }

    public class ExternalServiceMappingAppService : IExternalServiceMappingAppService, ISingletonDependency
    {
        private readonly ConcurrentDictionary<int, ExternalServiceMappingDto> Mappings = new();

        // Ok(null) when the analysis is not mapped.
        public Task<Result<ExternalServiceMappingDto?>> GetByLisAnalysisIdAsync(int lisAnalysisId) =>
            Task.FromResult(Result.Ok(Mappings.GetValueOrDefault(lisAnalysisId)));

        // An analysis maps to one service.
        public Task<Result> AddServiceAsync(ExternalServiceMappingDto input)
        {
            if (Mappings.TryGetValue(input.LisAnalysisId, out var mapping) && mapping.ExternalServiceId != input.ExternalServiceId)
            {
                return Task.FromResult(Result.Fail($"Analysis {input.LisAnalysisId} is already mapped to service {mapping.ExternalServiceId}."));
            }

            Mappings[input.LisAnalysisId] = input;
            return Task.FromResult(Result.Ok());
        }

        public Task<Result> DeleteByExternalServiceIdAsync(Guid externalServiceId)
        {
            foreach (var mapping in Mappings.Values.Where(m => m.ExternalServiceId == externalServiceId))
            {
                Mappings.TryRemove(mapping.LisAnalysisId, out _);
            }

            return Task.FromResult(Result.Ok());
        }
    }
}
