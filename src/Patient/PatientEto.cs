/*
 * Plain property bag with no logic of its own. Optional parts of the patient (address, identity
 * type, nationality and title) appear as nullable ids with nullable names beside them, so a
 * patient without one of them leaves that group null.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Patient;

/// <summary>
/// A patient as its entity change events carry it to other services, with its address, identity
/// type, nationality and title flattened.
/// </summary>
public class PatientEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    /// <summary>
    /// Copy of the entity's version counter, which lets receivers tell a later event from an
    /// earlier one.
    /// </summary>
    public int EntityVersion { get; set; }

    public string Code { get; set; }

    public string GivenName { get; set; }

    public string? MiddleName { get; set; }

    public string? LastName { get; set; }

    public DateTime DateOfBirth { get; set; }

    public GenderEnum Gender { get; set; }

    public Guid? UserId { get; set; }

    public string UserName { get; set; }

    public string Email { get; set; }

    public string Password { get; set; }

    public string PhoneNumber { get; set; }

    public bool IsActive { get; set; }

    public bool LockoutEnabled { get; set; }

    public DateTime? LastLoginDate { get; set; }

    public Guid? SignatureImage { get; set; }

    public Guid? UserPhoto { get; set; }

    public string? BloodGroup { get; set; }

    public decimal Height { get; set; }

    public decimal Weight { get; set; }

    public string? InsuranceNumber { get; set; }

    public string? AddressLine { get; set; }

    public Guid? RegionId { get; set; }

    /// <summary>
    /// These names are copies. PatientManager.UpdatePatientAddressAsync keeps them in step on the
    /// patient entity when a region's names change.
    /// </summary>
    public string? RegionName { get; set; }

    public string? CityName { get; set; }

    public string? StateName { get; set; }

    public string? CountryName { get; set; }

    public Guid? IdentityTypeId { get; set; }

    public string? IdentityTypeName { get; set; }

    /// <summary>
    /// The identity document's number. It may be null even when a type is set.
    /// </summary>
    public string? IdentityTypeValue { get; set; }

    public Guid? NationalityId { get; set; }

    public string? NationalityName { get; set; }

    public Guid? TitleId { get; set; }

    public string? TitleName { get; set; }

    public List<PatientAdditionalInfoEto> AdditionalInfo { get; set; }
}
