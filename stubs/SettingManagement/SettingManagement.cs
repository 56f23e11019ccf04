// Stand-in for ABP's Volo.Abp.Settings and Volo.Abp.SettingManagement packages (not served by
// NuGet): setting values kept per tenant in the Settings table of the program's DbContext
// (the context maps the Setting entity).
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.SettingManagement
{
    public class Setting : Entity<Guid>
    {
        public string Name { get; private set; }

        public string? Value { get; internal set; }

        // The tenant id, empty for the host.
        public string ProviderKey { get; private set; }

        private Setting()
        {
        }

        public Setting(Guid id, string name, string? value, string providerKey) : base(id)
        {
            Name = name;
            Value = value;
            ProviderKey = providerKey;
        }
    }

    public interface ISettingManager
    {
        // A null providerKey is the current tenant.
        Task<string?> GetOrNullAsync(string name, string? providerKey);

        Task SetAsync(string name, string? value, string? providerKey);
    }

    public class SettingManager : ISettingManager, ITransientDependency
    {
        private readonly IRepository<Setting, Guid> SettingRepository;
        private readonly ICurrentTenant CurrentTenant;

        public SettingManager(IRepository<Setting, Guid> settingRepository, ICurrentTenant currentTenant)
        {
            SettingRepository = settingRepository;
            CurrentTenant = currentTenant;
        }

        public async Task<string?> GetOrNullAsync(string name, string? providerKey) =>
            (await FindAsync(name, providerKey))?.Value;

        public async Task SetAsync(string name, string? value, string? providerKey)
        {
            var setting = await FindAsync(name, providerKey);
            if (setting == null)
            {
                await SettingRepository.InsertAsync(new Setting(Guid.NewGuid(), name, value, Key(providerKey)), autoSave: true);
                return;
            }

            setting.Value = value;
            await SettingRepository.UpdateAsync(setting, autoSave: true);
        }

        private string Key(string? providerKey) => providerKey ?? CurrentTenant.Id?.ToString() ?? string.Empty;

        private async Task<Setting?> FindAsync(string name, string? providerKey)
        {
            var key = Key(providerKey);
            return (await SettingRepository.GetListAsync(s => s.Name == name && s.ProviderKey == key)).FirstOrDefault();
        }
    }

    public static class TenantSettingManagerExtensions
    {
        public static Task<string?> GetOrNullForCurrentTenantAsync(this ISettingManager settingManager, string name) =>
            settingManager.GetOrNullAsync(name, null);

        public static Task SetForCurrentTenantAsync(this ISettingManager settingManager, string name, string? value) =>
            settingManager.SetAsync(name, value, null);
    }
}

namespace Volo.Abp.Settings
{
    using Volo.Abp.SettingManagement;

    public interface ISettingProvider
    {
        Task<string?> GetOrNullAsync(string name);
    }

    // The current tenant's value.
    public class SettingProvider : ISettingProvider, ITransientDependency
    {
        private readonly ISettingManager SettingManager;

        public SettingProvider(ISettingManager settingManager)
        {
            SettingManager = settingManager;
        }

        /// <summary>
        /// Only the current tenant's stored row is read, and a missing row gives null. ABP's
        /// SettingProvider falls back through its other value providers to the defined default, and
        /// it throws for a name with no setting definition.
        /// </summary>
        public Task<string?> GetOrNullAsync(string name) => SettingManager.GetOrNullForCurrentTenantAsync(name);
    }
}
