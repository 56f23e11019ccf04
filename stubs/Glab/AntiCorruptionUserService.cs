// Stand-in for GLAB's anti-corruption user service (GARDENOR.LIS.AntiCorruption.Services
// .IAntiCorruptionUserService), another service of the product that no registry serves: it keeps
// GLAB's users with their status and branches in memory, and maps each user it adds to its staff user
// through the user mapping stand-in.
using System.Collections.Concurrent;
using FluentResults;
using GARDENOR.LIS.AntiCorruption.DTOs.UserMapping;
using Volo.Abp.DependencyInjection;

namespace GARDENOR.LIS.AntiCorruption.DTOs.UserMapping
{
    public class ExternalUpdateUserDto
    {
        public string ExternalUserCode { get; set; }

        public Guid ExternalUserId { get; set; }

        public string Username { get; set; }

        public string? Photo { get; set; }

        public string Phone { get; set; }

        public string FullName { get; set; }

        public string Email { get; set; }

        public byte IsActive { get; set; }
    }

    public class ExternalCreateUserDto : ExternalUpdateUserDto
    {
        public string Password { get; set; }
    }

    public class UpdateBranchToGlabUser
    {
        public Guid ExternalUserId { get; set; }

        public List<Guid> BranchIds { get; set; } = new();
    }
}

namespace GARDENOR.LIS.AntiCorruption.Services
{
    public interface IAntiCorruptionUserService
    {
        Task<Result<List<int>>> GetAllGlabUserIdsAsync(CancellationToken cancellationToken = default);

        Task<Result> CreateUserAsync(ExternalCreateUserDto input);

        Task<Result> UpdateUserAsync(ExternalUpdateUserDto input);

        Task<Result> UpdateStatusAsync(Guid externalUserId, bool isActive);

        Task<Result> UpdateBranchToGlabUserAsync(UpdateBranchToGlabUser input);
    }

    public class AntiCorruptionUserService : IAntiCorruptionUserService, ISingletonDependency
    {
        private record GlabUser(int LisUserId, ExternalUpdateUserDto Profile, List<Guid> BranchIds);

        private readonly IUserMappingAppService UserMapping;
        private readonly ConcurrentDictionary<Guid, GlabUser> Users = new();

        // Ids go on from the clock (seconds since 2024), so a restarted stand-in does not hand out again
        // the ids that mappings kept from its last run.
        private int LastLisUserId = (int)(DateTime.UtcNow - new DateTime(2024, 1, 1)).TotalSeconds;

        public AntiCorruptionUserService(IUserMappingAppService userMapping)
        {
            UserMapping = userMapping;
        }

        public Task<Result<List<int>>> GetAllGlabUserIdsAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult(Result.Ok(Users.Values.Select(u => u.LisUserId).ToList()));

        public Task<Result> CreateUserAsync(ExternalCreateUserDto input) => SaveAsync(input);

        // A user GLAB does not have yet is added, as on create.
        public Task<Result> UpdateUserAsync(ExternalUpdateUserDto input) => SaveAsync(input);

        // An unknown user is left alone.
        public Task<Result> UpdateStatusAsync(Guid externalUserId, bool isActive)
        {
            if (Users.TryGetValue(externalUserId, out var user))
            {
                user.Profile.IsActive = Convert.ToByte(isActive);
            }

            return Task.FromResult(Result.Ok());
        }

        // An unknown user is left alone.
        public Task<Result> UpdateBranchToGlabUserAsync(UpdateBranchToGlabUser input)
        {
            if (Users.TryGetValue(input.ExternalUserId, out var user))
            {
                Users[input.ExternalUserId] = user with { BranchIds = input.BranchIds };
            }

            return Task.FromResult(Result.Ok());
        }

        // A user keeps its GLAB id; a new one gets the next id and is mapped to its staff user.
        private async Task<Result> SaveAsync(ExternalUpdateUserDto profile)
        {
            var user = Users.AddOrUpdate(profile.ExternalUserId,
                _ => new GlabUser(Interlocked.Increment(ref LastLisUserId), profile, new List<Guid>()),
                (_, stored) => stored with { Profile = profile });
            var mapped = await UserMapping.CreateUserMappingAsync(new ExternalCreateUserMappingDto
            {
                ExternalUserCode = profile.ExternalUserCode,
                ExternalUserId = profile.ExternalUserId,
                LisUserId = user.LisUserId
            });
            return mapped.ToResult();
        }
    }
}
