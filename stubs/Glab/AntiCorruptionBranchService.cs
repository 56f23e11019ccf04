// Stand-in for GLAB's anti-corruption branch services (GARDENOR.LIS.AntiCorruption.Services
// .IAntiCorruptionBranchService and .IBranchMappingService), other services of the product that no
// registry serves: they keep GLAB's branches with the coverage plans each offers, and which GLAB
// branch each adminpanel branch is, in memory.
using System.Collections.Concurrent;
using FluentResults;
using GARDENOR.LIS.AntiCorruption.DTOs.BranchMapping;
using Volo.Abp.DependencyInjection;

namespace GARDENOR.LIS.AntiCorruption.DTOs.BranchMapping
{
    public class ExternalBranchDto
    {
        public Guid ExternalBranchId { get; set; }

        public string ExternalBranchCode { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }

        public string? WorkingDaysText { get; set; }

        public Guid? ExternalInsuranceProviderId { get; set; }

        public Guid? ExternalCoveragePlanId { get; set; }
    }

    public class CreateBranchResultDto
    {
        public int LisBranchId { get; set; }
    }

    public class SyncBranchCoveragePlansDto
    {
        public Guid ExternalBranchId { get; set; }

        public List<Guid> ExternalCoveragePlanIds { get; set; } = new();
    }

    public class SyncBranchCoveragePlansResultDto
    {
        public int LinkedCount { get; set; }

        public int UnlinkedCount { get; set; }

        public int SkippedCount { get; set; }
    }

    public class BranchMappingDto
    {
        public Guid ExternalBranchId { get; set; }

        public string ExternalBranchCode { get; set; }

        public int LisBranchId { get; set; }
    }

    public class CreateBranchMappingDto : BranchMappingDto
    {
    }
}

namespace GARDENOR.LIS.AntiCorruption.Services
{
    public interface IBranchMappingService
    {
        Task<Result<List<BranchMappingDto>>> GetListAsync(CancellationToken cancellationToken = default);

        Task<Result> CreateAsync(CreateBranchMappingDto input);
    }

    public class BranchMappingService : IBranchMappingService, ISingletonDependency
    {
        private readonly ConcurrentDictionary<Guid, BranchMappingDto> Mappings = new();

        public Task<Result<List<BranchMappingDto>>> GetListAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult(Result.Ok(Mappings.Values.ToList()));

        // A branch maps to one GLAB branch; mapping it again replaces its mapping.
        public Task<Result> CreateAsync(CreateBranchMappingDto input)
        {
            Mappings[input.ExternalBranchId] = input;
            return Task.FromResult(Result.Ok());
        }
    }

    public interface IAntiCorruptionBranchService
    {
        Task<Result<CreateBranchResultDto>> CreateAsync(ExternalBranchDto input);

        Task<Result> UpdateAsync(ExternalBranchDto input);

        Task<Result<SyncBranchCoveragePlansResultDto>> SyncBranchCoveragePlansAsync(SyncBranchCoveragePlansDto input);
    }

    public class AntiCorruptionBranchService : IAntiCorruptionBranchService, ISingletonDependency
    {
        private readonly IBranchMappingService BranchMapping;
        private readonly ConcurrentDictionary<Guid, (int LisBranchId, ExternalBranchDto Branch)> Branches = new();
        private readonly ConcurrentDictionary<Guid, HashSet<Guid>> CoveragePlans = new();
        private int LastLisBranchId;

        public AntiCorruptionBranchService(IBranchMappingService branchMapping)
        {
            BranchMapping = branchMapping;
        }

        // A branch created again keeps its GLAB id; a new one gets the next id and is mapped to its branch.
        public async Task<Result<CreateBranchResultDto>> CreateAsync(ExternalBranchDto input)
        {
            var branch = Upsert(input);
            var mapped = await BranchMapping.CreateAsync(new CreateBranchMappingDto
            {
                ExternalBranchId = input.ExternalBranchId,
                ExternalBranchCode = input.ExternalBranchCode,
                LisBranchId = branch.LisBranchId
            });
            return mapped.IsFailed ? Result.Fail<CreateBranchResultDto>(mapped.Errors) : Result.Ok(new CreateBranchResultDto { LisBranchId = branch.LisBranchId });
        }

        // A branch not created here before is created.
        public Task<Result> UpdateAsync(ExternalBranchDto input)
        {
            Upsert(input);
            return Task.FromResult(Result.Ok());
        }

        // The branch offers exactly the given plans from now on.
        public Task<Result<SyncBranchCoveragePlansResultDto>> SyncBranchCoveragePlansAsync(SyncBranchCoveragePlansDto input)
        {
            var linked = CoveragePlans.GetValueOrDefault(input.ExternalBranchId) ?? new HashSet<Guid>();
            var plans = input.ExternalCoveragePlanIds.ToHashSet();
            CoveragePlans[input.ExternalBranchId] = plans;
            return Task.FromResult(Result.Ok(new SyncBranchCoveragePlansResultDto
            {
                LinkedCount = plans.Count(p => !linked.Contains(p)),
                UnlinkedCount = linked.Count(p => !plans.Contains(p)),
                SkippedCount = plans.Count(linked.Contains)
            }));
        }

        private (int LisBranchId, ExternalBranchDto Branch) Upsert(ExternalBranchDto input) =>
            Branches.AddOrUpdate(input.ExternalBranchId,
                _ => (Interlocked.Increment(ref LastLisBranchId), input),
                (_, stored) => (stored.LisBranchId, input));
    }
}
