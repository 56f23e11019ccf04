// Stand-in for GLAB's anti-corruption coverage plan service (GARDENOR.LIS.AntiCorruption.Services
// .IAntiCorruptionCoveragePlanService), another service of the product that no registry serves: it
// keeps the patient and coverage price of each service of each GLAB price plan in memory.
using System.Collections.Concurrent;
using FluentResults;
using GARDENOR.LIS.AntiCorruption.DTOs.CoveragePlanMapping;
using Volo.Abp.DependencyInjection;

namespace GARDENOR.LIS.AntiCorruption.DTOs.CoveragePlanMapping
{
    public class SyncCoveragePlanServicesDto
    {
        public List<ExternalCoveragePlanServiceDto>? Upserts { get; set; }

        public List<ExternalCoveragePlanServiceKeyDto>? Deletes { get; set; }

        // Plans whose services are made to match Upserts exactly.
        public List<Guid>? ReconcileCoveragePlanIds { get; set; }
    }

    public class ExternalCoveragePlanServiceDto
    {
        public Guid ExternalCoveragePlanId { get; set; }

        public Guid ExternalServiceId { get; set; }

        public decimal PatientPrice { get; set; }

        public decimal CoveragePrice { get; set; }
    }

    public class ExternalCoveragePlanServiceKeyDto
    {
        public Guid ExternalCoveragePlanId { get; set; }

        public Guid ExternalServiceId { get; set; }
    }

    public class SyncCoveragePlanServicesResultDto
    {
        public int AddedCount { get; set; }

        public int UpdatedCount { get; set; }

        public int DeletedCount { get; set; }

        public int SkippedCount { get; set; }
    }
}

namespace GARDENOR.LIS.AntiCorruption.Services
{
    public interface IAntiCorruptionCoveragePlanService
    {
        Task<Result<SyncCoveragePlanServicesResultDto>> SyncCoveragePlanServicesAsync(SyncCoveragePlanServicesDto input);
    }

    public class AntiCorruptionCoveragePlanService : IAntiCorruptionCoveragePlanService, ISingletonDependency
    {
        private readonly ConcurrentDictionary<(Guid CoveragePlanId, Guid ServiceId), (decimal PatientPrice, decimal CoveragePrice)> Prices = new();

        public Task<Result<SyncCoveragePlanServicesResultDto>> SyncCoveragePlanServicesAsync(SyncCoveragePlanServicesDto input)
        {
            var result = new SyncCoveragePlanServicesResultDto();
            var upserts = input.Upserts ?? new List<ExternalCoveragePlanServiceDto>();
            foreach (var upsert in upserts)
            {
                var key = (upsert.ExternalCoveragePlanId, upsert.ExternalServiceId);
                var price = (upsert.PatientPrice, upsert.CoveragePrice);
                if (!Prices.TryGetValue(key, out var stored))
                {
                    result.AddedCount++;
                }
                else if (stored != price)
                {
                    result.UpdatedCount++;
                }
                else
                {
                    result.SkippedCount++;
                }

                Prices[key] = price;
            }

            var kept = upserts.Select(u => (u.ExternalCoveragePlanId, u.ExternalServiceId)).ToHashSet();
            var reconciled = (input.ReconcileCoveragePlanIds ?? new List<Guid>()).ToHashSet();
            var deleted = (input.Deletes ?? new List<ExternalCoveragePlanServiceKeyDto>())
                .Select(d => (d.ExternalCoveragePlanId, d.ExternalServiceId))
                .Concat(Prices.Keys.Where(k => reconciled.Contains(k.CoveragePlanId) && !kept.Contains(k)));
            foreach (var key in deleted.ToList())
            {
                if (Prices.TryRemove(key, out _))
                {
                    result.DeletedCount++;
                }
            }

            return Task.FromResult(Result.Ok(result));
        }
    }
}
