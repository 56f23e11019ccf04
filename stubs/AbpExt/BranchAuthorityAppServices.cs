// Stand-in for the branch authority module's services and events (AbpExt.BranchAuthority
// .Abstractions), another team's package that no registry serves. The module's own screen gives a
// user branches, with roles and a default branch, in each, and sends BranchAuthorityEto with the
// user's branches and their configuration; the stand-in keeps the assignments from those events in
// memory only, so they are lost when the program stops.
// Branch names come from the AuthorityBranchCreatedEto and AuthorityBranchUpdatedEto that adminpanel
// sends for its branches.
using System.Collections.Concurrent;
using AbpExt.BranchAuthority.Abstractions;
using Volo.Abp.Application.Services;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus.Distributed;

namespace AbpExt.BranchAuthority.Abstractions
{
    public class UserBranchAuthoritiesDto
    {
        public List<UserAuthorityBranchConfigurationDto> UserAuthorityBranchConfigurations { get; set; } = new();
    }

    public class UserAuthorityBranchConfigurationDto
    {
        public Guid AuthorityBranchId { get; set; }

        public List<string> Roles { get; set; } = new();

        public bool IsDefault { get; set; }
    }

    public interface IBranchAuthorityAppService : IApplicationService
    {
        // Whether the branch is a user's default branch.
        Task<bool> IsDefaultBranchAsync(Guid branchId);

        // Null for a user with no branches.
        Task<UserBranchAuthoritiesDto?> GetUserBranchAuthoritiesAsync(Guid userId);
    }

    public interface IAbpExtBranchAuthorityAppService : IApplicationService
    {
        // The names of the user's branches, by branch id.
        Task<Dictionary<Guid, string>> GetUserAuthorityBranchConfigurationsAsync(Guid userId);
    }

    public class AuthorityBranchCreatedEto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public Guid? TenantId { get; set; }
    }

    public class AuthorityBranchUpdatedEto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        public Guid? TenantId { get; set; }
    }

    // A user's branches changed.
    public class BranchAuthorityEto
    {
        public Guid? TenantId { get; set; }

        public Guid UserId { get; set; }

        public List<Guid> BranchIds { get; set; } = new();

        // The roles and default branch of each branch; a branch not listed here has none.
        public List<UserAuthorityBranchConfigurationDto> UserAuthorityBranchConfigurations { get; set; } = new();
    }
}

namespace AbpExt.BranchAuthorityManagement
{
    public class BranchAuthorityStore : ISingletonDependency
    {
        public ConcurrentDictionary<Guid, UserBranchAuthoritiesDto> UserBranches { get; } = new();

        public ConcurrentDictionary<Guid, string> BranchNames { get; } = new();
    }

    public class BranchAuthorityAppService : ApplicationService, IBranchAuthorityAppService
    {
        private readonly BranchAuthorityStore Store;

        public BranchAuthorityAppService(BranchAuthorityStore store)
        {
            Store = store;
        }

        public Task<bool> IsDefaultBranchAsync(Guid branchId) => Task.FromResult(Store.UserBranches.Values
            .Any(u => u.UserAuthorityBranchConfigurations.Any(c => c.AuthorityBranchId == branchId && c.IsDefault)));

        public Task<UserBranchAuthoritiesDto?> GetUserBranchAuthoritiesAsync(Guid userId) =>
            Task.FromResult(Store.UserBranches.GetValueOrDefault(userId));
    }

    public class AbpExtBranchAuthorityAppService : ApplicationService, IAbpExtBranchAuthorityAppService
    {
        private readonly BranchAuthorityStore Store;

        public AbpExtBranchAuthorityAppService(BranchAuthorityStore store)
        {
            Store = store;
        }

        // Branches whose name the module has not heard of are left out.
        public Task<Dictionary<Guid, string>> GetUserAuthorityBranchConfigurationsAsync(Guid userId) =>
            Task.FromResult((Store.UserBranches.GetValueOrDefault(userId)?.UserAuthorityBranchConfigurations ?? new())
                .Where(c => Store.BranchNames.ContainsKey(c.AuthorityBranchId))
                .ToDictionary(c => c.AuthorityBranchId, c => Store.BranchNames[c.AuthorityBranchId]));
    }

    public class AuthorityBranchEventHandler : IDistributedEventHandler<AuthorityBranchCreatedEto>,
        IDistributedEventHandler<AuthorityBranchUpdatedEto>, IDistributedEventHandler<BranchAuthorityEto>, ITransientDependency
    {
        private readonly BranchAuthorityStore Store;

        public AuthorityBranchEventHandler(BranchAuthorityStore store)
        {
            Store = store;
        }

        public Task HandleEventAsync(AuthorityBranchCreatedEto eventData)
        {
            Store.BranchNames[eventData.Id] = eventData.Name;
            return Task.CompletedTask;
        }

        public Task HandleEventAsync(AuthorityBranchUpdatedEto eventData)
        {
            Store.BranchNames[eventData.Id] = eventData.Name;
            return Task.CompletedTask;
        }

        // The user's branches are the ones the event lists, each with its configuration from the event.
        public Task HandleEventAsync(BranchAuthorityEto eventData)
        {
            Store.UserBranches[eventData.UserId] = new UserBranchAuthoritiesDto
            {
                UserAuthorityBranchConfigurations = eventData.BranchIds.Select(b => eventData.UserAuthorityBranchConfigurations
                    .FirstOrDefault(c => c.AuthorityBranchId == b) ?? new UserAuthorityBranchConfigurationDto { AuthorityBranchId = b }).ToList()
            };
            return Task.CompletedTask;
        }
    }
}
