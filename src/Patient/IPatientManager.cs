/*
 * Declares the patient domain operations: load by id or by user id, create, partial update, and
 * recording the last login. It also includes operations keyed by an additional info type, address
 * args, or an identity type, nationality or title id. These line up with PatientEntity's methods
 * that rename or remove those copied records.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.Args.PatientArgs;

namespace gardenor.lims.adminpanel.Patient;

public interface IPatientManager
{
    Task<Result<PatientEntity>> GetAsync(Guid id);

    Task<Result<PatientEntity?>> GetPatientByUserIdAsync(Guid userId);

    Task<Result<PatientEntity>> CreateAsync(PatientEntity patient);

    Task<Result<PatientEntity>> UpdateAsync(PatientEntity patient, UpdatePatientArgs args);

    Task<Result<PatientEntity>> UpdateLastLoginDateAsync(PatientEntity patient, DateTime loginDate);

    Task<Result> UpdateAdditionalInfoAsync(Guid patientId, UpdateAdditionalInfoValueObjectArgs args);

    Task<Result> UpdatePatientAddressAsync(UpdatePatientAdressArgs args);

    Task<Result> UpdatePatientIdentityTypeAsync(Guid identityTypeId, string name);

    Task<Result> DeletePatientIdentityTypeAsync(Guid identityTypeId);

    Task<Result> UpdatePatientNationalityAsync(Guid nationalityId, string name);

    Task<Result> DeletePatientNationalityAsync(Guid nationalityId);

    Task<Result> UpdatePatientTitleAsync(Guid titleId, string name);

    Task<Result> DeletePatientTitleAsync(Guid titleId);
}
