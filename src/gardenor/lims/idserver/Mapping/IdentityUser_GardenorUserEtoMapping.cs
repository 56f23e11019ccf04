/*
 * Hand-written ABP object mapper that copies an identity user's id, tenant, contact, name and
 * status fields into a GardenorUserEto.
 */
using gardenor.lims.EtoEventArgs;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Identity;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.idserver.Mapping;

/// <summary>
/// ABP's object mapper uses a registered IObjectMapper for this exact type pair in place of
/// AutoMapper.
/// </summary>
public class IdentityUser_GardenorUserEtoMapping : IObjectMapper<IdentityUser, GardenorUserEto>, ITransientDependency
{
    public GardenorUserEto Map(IdentityUser source) =>
        new GardenorUserEto
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Email = source.Email,
            Name = source.Name,
            Surname = source.Surname,
            PhoneNumber = source.PhoneNumber,
            UserName = source.UserName,
            IsActive = source.IsActive,
        };

    /// <summary>
    /// Fills an existing event object with the same fields as the overload above, so a field added
    /// to one must be added to the other.
    /// </summary>
    public GardenorUserEto Map(IdentityUser source, GardenorUserEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Email = source.Email;
        destination.Name = source.Name;
        destination.Surname = source.Surname;
        destination.PhoneNumber = source.PhoneNumber;
        destination.UserName = source.UserName;
        destination.IsActive = source.IsActive;
        return destination;
    }
}
