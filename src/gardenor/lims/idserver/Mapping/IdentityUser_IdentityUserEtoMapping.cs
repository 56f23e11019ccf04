using gardenor.lims.adminpanel.EventArgs.IdentityUser;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Identity;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.idserver.Mapping;

/// <summary>
/// Manual mapper for the identity user event. It carries fewer fields than GardenorUserEto, with no
/// Name or Surname, so both overloads must change together.
/// </summary>
public class IdentityUser_IdentityUserEtoMapping : IObjectMapper<IdentityUser, IdentityUserEto>, ITransientDependency
{
    public IdentityUserEto Map(IdentityUser source) =>
        new IdentityUserEto
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Email = source.Email,
            UserName = source.UserName,
            PhoneNumber = source.PhoneNumber,
            IsActive = source.IsActive,
        };

    public IdentityUserEto Map(IdentityUser source, IdentityUserEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Email = source.Email;
        destination.UserName = source.UserName;
        destination.PhoneNumber = source.PhoneNumber;
        destination.IsActive = source.IsActive;
        return destination;
    }
}
