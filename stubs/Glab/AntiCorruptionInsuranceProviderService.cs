// Stand-in for GLAB's anti-corruption insurance company service (GARDENOR.LIS.AntiCorruption.Services
// .IAntiCorruptionInsuranceProviderService), another service of the product that no registry serves:
// it keeps GLAB's insurance companies in memory, each with the LIS id it was given.
using System.Collections.Concurrent;
using FluentResults;
using GARDENOR.LIS.AntiCorruption.DTOs.InsuranceProviderMapping;
using Volo.Abp.DependencyInjection;

namespace GARDENOR.LIS.AntiCorruption.DTOs.InsuranceProviderMapping
{
    public class ExternalInsuranceProviderDto
    {
        public Guid ExternalInsuranceProviderId { get; set; }

        public string ExternalInsuranceProviderCode { get; set; }

        public string Name { get; set; }

        public string ContractPassword { get; set; }

        public int MaxTestPerPatient { get; set; }

        public int MaxTestPerClient { get; set; }

        public decimal MaxAmountPerUser { get; set; }

        public decimal MaxAmountPerClient { get; set; }

        public DateTime ContractStartTime { get; set; }

        public DateTime ContractEndTime { get; set; }

        public bool ContractAutoRenewal { get; set; }

        public bool IsActive { get; set; }

        public byte VisitMinimumPaidPercentage { get; set; }
    }

    public class CreateInsuranceProviderResultDto
    {
        public int LisInsuranceCompanyId { get; set; }
    }
}

namespace GARDENOR.LIS.AntiCorruption.Services
{
    public interface IAntiCorruptionInsuranceProviderService
    {
        Task<Result<CreateInsuranceProviderResultDto>> CreateInsuranceProviderAsync(ExternalInsuranceProviderDto input);

        Task<Result> UpdateInsuranceProviderAsync(ExternalInsuranceProviderDto input);
    }

    public class AntiCorruptionInsuranceProviderService : IAntiCorruptionInsuranceProviderService, ISingletonDependency
    {
        private readonly ConcurrentDictionary<Guid, (int LisInsuranceCompanyId, ExternalInsuranceProviderDto Company)> Companies = new();

        private int LastLisInsuranceCompanyId;

        // A company created again keeps its LIS id.
        public Task<Result<CreateInsuranceProviderResultDto>> CreateInsuranceProviderAsync(ExternalInsuranceProviderDto input)
        {
            var company = Upsert(input);
            return Task.FromResult(Result.Ok(new CreateInsuranceProviderResultDto { LisInsuranceCompanyId = company.LisInsuranceCompanyId }));
        }

        // A company not created here before is created.
        public Task<Result> UpdateInsuranceProviderAsync(ExternalInsuranceProviderDto input)
        {
            Upsert(input);
            return Task.FromResult(Result.Ok());
        }

        private (int LisInsuranceCompanyId, ExternalInsuranceProviderDto Company) Upsert(ExternalInsuranceProviderDto input) =>
            Companies.AddOrUpdate(input.ExternalInsuranceProviderId,
                _ => (Interlocked.Increment(ref LastLisInsuranceCompanyId), input),
                (_, stored) => (stored.LisInsuranceCompanyId, input));
    }
}
