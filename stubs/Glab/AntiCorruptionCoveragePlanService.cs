// Stand-in for GLAB's anti-corruption coverage plan service (GARDENOR.LIS.AntiCorruption.Services
// .IAntiCorruptionCoveragePlanService), another service of the product that no registry serves: it
// keeps GLAB's price plans, each with the LIS id it was given, and the patient and coverage price of
// each service of each plan in memory.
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

    public class ExternalCoveragePlanDto
    {
        public Guid ExternalCoveragePlanId { get; set; }

        public string ExternalCoveragePlanCode { get; set; }

        public string Name { get; set; }

        public Guid? ExternalInsuranceProviderId { get; set; }

        public bool IsDefault { get; set; }

        public bool IsActive { get; set; }

        public bool NotificationSkipped { get; set; }

        public bool LockSyncWithParent { get; set; }

        public byte CoveragePercentage { get; set; }

        public byte DefaultDiscountPercentage { get; set; }

        public List<Guid> AllowedBranches { get; set; } = new();
    }

    public class CreateCoveragePlanResultDto
    {
        public int LisPricePlanId { get; set; }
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
        Task<Result<CreateCoveragePlanResultDto>> CreateCoveragePlanAsync(ExternalCoveragePlanDto input);

        Task<Result> UpdateCoveragePlanAsync(ExternalCoveragePlanDto input);

        Task<Result<SyncCoveragePlanServicesResultDto>> SyncCoveragePlanServicesAsync(SyncCoveragePlanServicesDto input);
    }

    public class AntiCorruptionCoveragePlanService : IAntiCorruptionCoveragePlanService, ISingletonDependency
    {
        private readonly ConcurrentDictionary<(Guid CoveragePlanId, Guid ServiceId), (decimal PatientPrice, decimal CoveragePrice)> Prices = new();
        private readonly ConcurrentDictionary<Guid, (int LisPricePlanId, ExternalCoveragePlanDto Plan)> Plans = new();
        private int LastLisPricePlanId;

        // A plan created again keeps its LIS id.
        public Task<Result<CreateCoveragePlanResultDto>> CreateCoveragePlanAsync(ExternalCoveragePlanDto input) =>
            Task.FromResult(Result.Ok(new CreateCoveragePlanResultDto { LisPricePlanId = Upsert(input).LisPricePlanId }));

        // A plan not created here before is created.
        public Task<Result> UpdateCoveragePlanAsync(ExternalCoveragePlanDto input)
        {
            Upsert(input);
            return Task.FromResult(Result.Ok());
        }

        private (int LisPricePlanId, ExternalCoveragePlanDto Plan) Upsert(ExternalCoveragePlanDto input) =>
            Plans.AddOrUpdate(input.ExternalCoveragePlanId,
                _ => (Interlocked.Increment(ref LastLisPricePlanId), input),
                (_, stored) => (stored.LisPricePlanId, input));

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
