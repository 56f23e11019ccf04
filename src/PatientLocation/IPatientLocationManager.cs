/*
 * Domain contract for patient locations: fetch by id, return open or name-filtered queries for the
 * caller to page or project, then create, rename and delete.
 */
using FluentResults;

namespace gardenor.lims.adminpanel.PatientLocation;

public interface IPatientLocationManager
{
    Task<Result<PatientLocationEntity>> GetAsync(Guid id);

    Task<Result<IQueryable<PatientLocationEntity>>> CreateFilteredQuery(string? name);

    Task<IQueryable<PatientLocationEntity>> GetQueryableAsync();

    Task<Result<PatientLocationEntity>> CreateAsync(PatientLocationEntity patientLocation);

    Task<Result<PatientLocationEntity>> UpdateAsync(PatientLocationEntity patientLocation, string name);

    Task<Result> DeleteAsync(Guid id);
}
