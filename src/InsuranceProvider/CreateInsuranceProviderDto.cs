namespace gardenor.lims.adminpanel.InsuranceProvider;

/// <summary>
/// A new insurance provider. Without UserId a login user is made for it (its code, or
/// PortalLoginUserName, as user name); a numeric code becomes "I" and the number.
/// </summary>
public class CreateInsuranceProviderDto : UpdateInsuranceProviderDto
{
    public Guid? UserId { get; set; }
}
