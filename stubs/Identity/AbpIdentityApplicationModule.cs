// Stand-in for ABP's identity modules (Volo.Abp.Identity.Domain, .Application and
// .EntityFrameworkCore, not served by NuGet): registers ASP.NET Core Identity's user and role
// managers over the stores of this folder, IdentityOptions as dynamic options, and the role's entity
// change events; ConfigureIdentity maps users, roles and user roles in the program's DbContext. No
// sign-in service is built.
using System.Text.Json;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Events.Distributed;
using Volo.Abp.Modularity;

namespace Volo.Abp.Identity
{
    public class AbpIdentityApplicationModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddIdentityCore<IdentityUser>(options => options.User.RequireUniqueEmail = true)
                .AddRoles<IdentityRole>()
                .AddUserStore<IdentityUserStore>()
                .AddRoleStore<IdentityRoleStore>()
                .AddUserManager<IdentityUserManager>()
                .AddRoleManager<IdentityRoleManager>();
            context.Services.AddAbpDynamicOptions<IdentityOptions, AbpIdentityOptionsManager>();

            Configure<AbpDistributedEntityEventOptions>(options => options.Add<IdentityRole, IdentityRoleEto>());
        }
    }
}

namespace Volo.Abp.Identity.EntityFrameworkCore
{
    public static class IdentityDbContextModelBuilderExtensions
    {
        public static void ConfigureIdentity(this ModelBuilder builder)
        {
            builder.Entity<IdentityUser>(b =>
            {
                b.ToTable("AbpUsers");
                b.HasMany(u => u.Roles).WithOne().HasForeignKey(ur => ur.UserId).IsRequired();
                ConfigureExtraProperties(b);
            });
            builder.Entity<IdentityRole>(b =>
            {
                b.ToTable("AbpRoles");
                ConfigureExtraProperties(b);
            });
            builder.Entity<IdentityUserRole>(b =>
            {
                b.ToTable("AbpUserRoles");
                b.HasKey(ur => new { ur.UserId, ur.RoleId });
                b.HasOne<IdentityRole>().WithMany().HasForeignKey(ur => ur.RoleId).IsRequired();
            });
        }

        // One JSON column; changes inside the dictionary are found by comparing its JSON.
        private static void ConfigureExtraProperties<TEntity>(EntityTypeBuilder<TEntity> b) where TEntity : class, IHasExtraProperties
        {
            b.Property<Dictionary<string, object?>>(nameof(IHasExtraProperties.ExtraProperties))
                .HasConversion(
                    d => ToJson(d),
                    s => FromJson(s),
                    new ValueComparer<Dictionary<string, object?>>(
                        (left, right) => ToJson(left!) == ToJson(right!),
                        d => ToJson(d).GetHashCode(),
                        d => FromJson(ToJson(d))));
        }

        private static string ToJson(Dictionary<string, object?> properties) => JsonSerializer.Serialize(properties);

        private static Dictionary<string, object?> FromJson(string json) =>
            JsonSerializer.Deserialize<Dictionary<string, object?>>(json) ?? new Dictionary<string, object?>();
    }
}
