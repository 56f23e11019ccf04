/*
 * Editable doctor profile, login and address fields, most of them nullable. The region, city,
 * state and country are carried as names beside an optional region id.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Args.DoctorArgs;

public class UpdateDoctorArgs
{
    public string? Code { get; set; }

    public string? Name { get; set; }

    public string? SurName { get; set; }

    public string? UserName { get; set; }

    public string? Email { get; set; }

    public string? Password { get; set; }

    public string? PhoneNumber { get; set; }

    public bool IsActive { get; set; }

    public bool LockoutEnabled { get; set; }

    public string? AddressLine { get; set; }

    /// <summary>
    /// Not nullable, so an unset value is the enum's default and an unset FinancialDisclosureValue
    /// is zero.
    /// </summary>
    public FinancialDisclosureTypeEnum FinancialDisclosureType { get; set; }

    public decimal FinancialDisclosureValue { get; set; }

    public string? MedicalLicenseNumber { get; set; }

    public string? Note { get; set; }

    public decimal PatientDiscount { get; set; }

    /// <summary>
    /// Both images are held as nullable Guid references, not as image content.
    /// </summary>
    public Guid? SignatureImage { get; set; }

    public Guid? UserPhoto { get; set; }

    public Guid? RegionId { get; set; }

    public string? RegionName { get; set; }

    public string? CityName { get; set; }

    public string? StateName { get; set; }

    public string? CountryName { get; set; }
}
