// Stand-in for GLAB's anti-corruption patient mapping (GARDENOR.LIS.AntiCorruption.Services
// .IPatientMappingAppService), another service of the product that no registry serves: it keeps
// which adminpanel patient each GLAB patient is, in memory.
using System.Collections.Concurrent;
using FluentResults;
using GARDENOR.LIS.AntiCorruption.DTOs.PatientMapping;
using Volo.Abp.DependencyInjection;

namespace GARDENOR.LIS.AntiCorruption.DTOs.PatientMapping
{
    public class PatientMappingDto
    {
        // The adminpanel patient's id.
        public Guid Id { get; set; }

        public int LisPatientId { get; set; }
    }
}

namespace GARDENOR.LIS.AntiCorruption.Services
{
    public interface IPatientMappingAppService
    {
        Task<Result<PatientMappingDto>> GetByLisPatientIdAsync(int lisPatientId);

        Task<Result> CreateAsync(PatientMappingDto input);
    }

    public class PatientMappingAppService : IPatientMappingAppService, ISingletonDependency
    {
        private readonly ConcurrentDictionary<int, PatientMappingDto> Mappings = new();

        public Task<Result<PatientMappingDto>> GetByLisPatientIdAsync(int lisPatientId) =>
            Task.FromResult(Mappings.TryGetValue(lisPatientId, out var mapping)
                ? Result.Ok(mapping)
                : Result.Fail<PatientMappingDto>($"GLAB patient {lisPatientId} is not mapped."));

        // A GLAB patient maps to one patient.
        public Task<Result> CreateAsync(PatientMappingDto input)
        {
            var mapping = Mappings.GetOrAdd(input.LisPatientId, input);
            return Task.FromResult(mapping.Id == input.Id
                ? Result.Ok()
                : Result.Fail($"GLAB patient {input.LisPatientId} is already mapped to patient {mapping.Id}."));
        }
    }
}
