// Stand-in for GLAB's anti-corruption user mapping (GARDENOR.LIS.AntiCorruption.Services
// .IUserMappingAppService), another service of the product that no registry serves: it keeps which
// GLAB user each adminpanel staff user is, in memory.
using System.Collections.Concurrent;
using FluentResults;
using GARDENOR.LIS.AntiCorruption.DTOs.UserMapping;
using Volo.Abp.DependencyInjection;

namespace GARDENOR.LIS.AntiCorruption.DTOs.UserMapping
{
    public class ExternalCreateUserMappingDto
    {
        public string ExternalUserCode { get; set; }

        public Guid ExternalUserId { get; set; }

        public int LisUserId { get; set; }
    }
}

namespace GARDENOR.LIS.AntiCorruption.Services
{
    public interface IUserMappingAppService
    {
        Task<Result<List<Guid>>> GetMappedExternalUserIdsAsync(CancellationToken cancellationToken = default);

        Task<Result<bool>> CreateUserMappingAsync(ExternalCreateUserMappingDto input);
    }

    public class UserMappingAppService : IUserMappingAppService, ISingletonDependency
    {
        private readonly ConcurrentDictionary<Guid, ExternalCreateUserMappingDto> Mappings = new();

        public Task<Result<List<Guid>>> GetMappedExternalUserIdsAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult(Result.Ok(Mappings.Keys.ToList()));

        // A staff user maps to one GLAB user; mapping it again replaces its mapping.
        public Task<Result<bool>> CreateUserMappingAsync(ExternalCreateUserMappingDto input)
        {
            Mappings[input.ExternalUserId] = input;
            return Task.FromResult(Result.Ok(true));
        }
    }
}
