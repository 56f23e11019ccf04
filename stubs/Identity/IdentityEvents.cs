// Stand-in for ABP's identity events (Volo.Abp.Identity.Domain.Shared, not served by NuGet): the
// role as its entity change events carry it, and a role's change of name.
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.Identity
{
    public class IdentityRoleEto
    {
        public Guid Id { get; set; }

        public Guid? TenantId { get; set; }

        public string Name { get; set; }
    }

    public class IdentityRoleNameChangedEto
    {
        public Guid? TenantId { get; set; }

        public string Name { get; set; }

        public string OldName { get; set; }
    }

    public class IdentityRole_IdentityRoleEtoMapping : IObjectMapper<IdentityRole, IdentityRoleEto>, ITransientDependency
    {
        public IdentityRoleEto Map(IdentityRole source) => Map(source, new IdentityRoleEto());

        public IdentityRoleEto Map(IdentityRole source, IdentityRoleEto destination)
        {
            destination.Id = source.Id;
            destination.TenantId = source.TenantId;
            destination.Name = source.Name;
            return destination;
        }
    }
}
