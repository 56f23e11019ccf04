// Stand-in for ABP's Volo.Abp.Uow package (not served by NuGet): an ambient unit of work over the
// EF Core DbContext, with its own scope and transaction, post-commit handlers and nesting.
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Uow
{
    public interface IUnitOfWork : IDisposable
    {
        Guid Id { get; }

        IServiceProvider ServiceProvider { get; }

        bool IsTransactional { get; }

        bool IsCompleted { get; }

        bool IsRolledBack { get; }

        Task SaveChangesAsync(CancellationToken cancellationToken = default);

        Task CompleteAsync(CancellationToken cancellationToken = default);

        Task RollbackAsync(CancellationToken cancellationToken = default);

        void OnCompleted(Func<Task> handler);
    }

    public interface IUnitOfWorkManager
    {
        IUnitOfWork? Current { get; }

        IUnitOfWork Begin(bool requiresNew = false, bool isTransactional = false);
    }

    public interface IUnitOfWorkWithDbContext
    {
        DbContext GetDbContext();
    }

    public interface IUnitOfWorkWithLocalEvents
    {
        void AddLocalEvent(Func<Task> trigger);
    }

    /// <summary>
    /// This attribute carries no options, unlike ABP's, which has IsTransactional, Timeout,
    /// IsolationLevel and IsDisabled.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Interface)]
    public class UnitOfWorkAttribute : Attribute
    {
    }

    public class UnitOfWorkManager : IUnitOfWorkManager, ISingletonDependency
    {
        private readonly AsyncLocal<UnitOfWork?> _current = new();
        private readonly IServiceScopeFactory ServiceScopeFactory;

        public UnitOfWorkManager(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public IUnitOfWork? Current => _current.Value;

        public IUnitOfWork Begin(bool requiresNew = false, bool isTransactional = false)
        {
            var outer = _current.Value;
            if (outer != null && !requiresNew)
            {
                return new ChildUnitOfWork(outer);
            }

            var unitOfWork = new UnitOfWork(ServiceScopeFactory.CreateScope(), isTransactional, outer, this);
            _current.Value = unitOfWork;
            return unitOfWork;
        }

        internal void Restore(UnitOfWork unitOfWork)
        {
            if (_current.Value == unitOfWork)
            {
                _current.Value = unitOfWork.Outer;
            }
        }
    }

    public class UnitOfWork : IUnitOfWork, IUnitOfWorkWithDbContext, IUnitOfWorkWithLocalEvents
    {
        private readonly IServiceScope Scope;
        private readonly UnitOfWorkManager Manager;
        private readonly List<Func<Task>> CompletedHandlers = new();
        private readonly Queue<Func<Task>> LocalEvents = new();
        private DbContext? DbContext;
        private IDbContextTransaction? Transaction;

        public UnitOfWork(IServiceScope scope, bool isTransactional, UnitOfWork? outer, UnitOfWorkManager manager)
        {
            Scope = scope;
            IsTransactional = isTransactional;
            Outer = outer;
            Manager = manager;
        }

        public Guid Id { get; } = Guid.NewGuid();

        public UnitOfWork? Outer { get; }

        public IServiceProvider ServiceProvider => Scope.ServiceProvider;

        public bool IsTransactional { get; }

        public bool IsCompleted { get; private set; }

        public bool IsRolledBack { get; private set; }

        public DbContext GetDbContext()
        {
            if (DbContext == null)
            {
                // One DbContext service serves the whole unit, while ABP's unit of work keeps a
                // separate database API for each connection string and context type.
                DbContext = Scope.ServiceProvider.GetRequiredService<DbContext>();
                if (IsTransactional)
                {
                    Transaction = DbContext.Database.BeginTransaction();
                }
            }

            return DbContext;
        }

        public async Task SaveChangesAsync(CancellationToken cancellationToken = default)
        {
            if (DbContext != null && !IsRolledBack)
            {
                await DbContext.SaveChangesAsync(cancellationToken);
            }
        }

        public async Task CompleteAsync(CancellationToken cancellationToken = default)
        {
            // A second CompleteAsync just returns here, while ABP's UnitOfWork throws when
            // completion is requested twice.
            if (IsRolledBack || IsCompleted)
            {
                return;
            }

            await SaveChangesAsync(cancellationToken);

            // Local event handlers run inside this transaction, including the events they raise.
            while (LocalEvents.TryDequeue(out var localEvent))
            {
                await localEvent();
                await SaveChangesAsync(cancellationToken);
            }

            if (Transaction != null)
            {
                await Transaction.CommitAsync(cancellationToken);
            }

            IsCompleted = true;
            foreach (var handler in CompletedHandlers)
            {
                await handler();
            }
        }

        public async Task RollbackAsync(CancellationToken cancellationToken = default)
        {
            if (IsRolledBack)
            {
                return;
            }

            IsRolledBack = true;
            if (Transaction != null)
            {
                await Transaction.RollbackAsync(cancellationToken);
            }

            DbContext?.ChangeTracker.Clear();
        }

        public void OnCompleted(Func<Task> handler) => CompletedHandlers.Add(handler);

        public void AddLocalEvent(Func<Task> trigger) => LocalEvents.Enqueue(trigger);

        public void Dispose()
        {
            Transaction?.Dispose();
            Scope.Dispose();
            Manager.Restore(this);
        }
    }

    // A Begin() inside a running unit of work joins it: completing and disposing are left to the owner.
    public class ChildUnitOfWork : IUnitOfWork, IUnitOfWorkWithDbContext, IUnitOfWorkWithLocalEvents
    {
        private readonly UnitOfWork Parent;

        public ChildUnitOfWork(UnitOfWork parent)
        {
            Parent = parent;
        }

        public Guid Id => Parent.Id;

        public IServiceProvider ServiceProvider => Parent.ServiceProvider;

        public bool IsTransactional => Parent.IsTransactional;

        public bool IsCompleted => Parent.IsCompleted;

        public bool IsRolledBack => Parent.IsRolledBack;

        public DbContext GetDbContext() => Parent.GetDbContext();

        public Task SaveChangesAsync(CancellationToken cancellationToken = default) => Parent.SaveChangesAsync(cancellationToken);

        public Task CompleteAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;

        public Task RollbackAsync(CancellationToken cancellationToken = default) => Parent.RollbackAsync(cancellationToken);

        public void OnCompleted(Func<Task> handler) => Parent.OnCompleted(handler);

        public void AddLocalEvent(Func<Task> trigger) => Parent.AddLocalEvent(trigger);

        public void Dispose()
        {
        }
    }
}
