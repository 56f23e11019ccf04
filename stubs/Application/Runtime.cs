// Stand-ins for ABP's Volo.Abp.MultiTenancy, Volo.Abp.Guids, Volo.Abp.Linq (Threading package) and
// Volo.Abp.Users runtime services (not served by NuGet). Requests run as the host tenant; no
// sign-in service exists here, so the current user is whoever the current principal names.
using System.Security.Claims;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.MultiTenancy
{
    public interface ICurrentTenant
    {
        bool IsAvailable { get; }

        Guid? Id { get; }

        string? Name { get; }

        IDisposable Change(Guid? id, string? name = null);
    }

    public class CurrentTenant : ICurrentTenant, ISingletonDependency
    {
        private readonly AsyncLocal<(Guid? Id, string? Name)> _current = new();

        public bool IsAvailable => Id.HasValue;

        public Guid? Id => _current.Value.Id;

        public string? Name => _current.Value.Name;

        public IDisposable Change(Guid? id, string? name = null)
        {
            var parent = _current.Value;
            _current.Value = (id, name);
            return new DisposeAction(() => _current.Value = parent);
        }
    }
}

namespace Volo.Abp.Guids
{
    public interface IGuidGenerator
    {
        Guid Create();
    }

    /// <summary>
    /// Ids here are random from Guid.NewGuid, whereas ABP's default IGuidGenerator is sequential,
    /// so inserted keys here do not follow creation order.
    /// </summary>
    public class SimpleGuidGenerator : IGuidGenerator, ISingletonDependency
    {
        public Guid Create() => Guid.NewGuid();
    }
}

namespace Volo.Abp.Linq
{
    public interface IAsyncQueryableExecuter
    {
        Task<int> CountAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);

        Task<List<T>> ToListAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);

        Task<T?> FirstOrDefaultAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);

        Task<bool> AnyAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);
    }

    // EF Core's async operators where the query comes from EF Core, the synchronous ones otherwise.
    public class AsyncQueryableExecuter : IAsyncQueryableExecuter, ISingletonDependency
    {
        private static bool IsEf<T>(IQueryable<T> queryable) => queryable.Provider is IAsyncQueryProvider;

        public Task<int> CountAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default) =>
            IsEf(queryable) ? queryable.CountAsync(cancellationToken) : Task.FromResult(queryable.Count());

        public Task<List<T>> ToListAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default) =>
            IsEf(queryable) ? queryable.ToListAsync(cancellationToken) : Task.FromResult(queryable.ToList());

        public Task<T?> FirstOrDefaultAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default) =>
            IsEf(queryable) ? queryable.FirstOrDefaultAsync(cancellationToken) : Task.FromResult(queryable.FirstOrDefault());

        public Task<bool> AnyAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default) =>
            IsEf(queryable) ? queryable.AnyAsync(cancellationToken) : Task.FromResult(queryable.Any());
    }
}

namespace Volo.Abp.Security.Claims
{
    public interface ICurrentPrincipalAccessor
    {
        ClaimsPrincipal? Principal { get; }

        IDisposable Change(ClaimsPrincipal principal);
    }

    public class CurrentPrincipalAccessor : ICurrentPrincipalAccessor, ISingletonDependency
    {
        /// <summary>
        /// The principal is only what Change sets, else null, which leaves the user
        /// unauthenticated; ABP's accessors fall back to the HTTP context's or the thread's
        /// principal.
        /// </summary>
        private readonly AsyncLocal<ClaimsPrincipal?> _current = new();

        public ClaimsPrincipal? Principal => _current.Value;

        public IDisposable Change(ClaimsPrincipal principal)
        {
            var parent = _current.Value;
            _current.Value = principal;
            return new DisposeAction(() => _current.Value = parent);
        }
    }
}

namespace Volo.Abp.Users
{
    using Volo.Abp.Security.Claims;

    public interface ICurrentUser
    {
        bool IsAuthenticated { get; }

        Guid? Id { get; }

        string? UserName { get; }

        string? Name { get; }
    }

    public class CurrentUser : ICurrentUser, ITransientDependency
    {
        private readonly ICurrentPrincipalAccessor PrincipalAccessor;

        public CurrentUser(ICurrentPrincipalAccessor principalAccessor)
        {
            PrincipalAccessor = principalAccessor;
        }

        public bool IsAuthenticated => Id.HasValue;

        public Guid? Id => Guid.TryParse(Find(ClaimTypes.NameIdentifier), out var id) ? id : null;

        public string? UserName => Find(ClaimTypes.Name);

        public string? Name => Find(ClaimTypes.GivenName);

        private string? Find(string type) => PrincipalAccessor.Principal?.FindFirst(type)?.Value;
    }
}
