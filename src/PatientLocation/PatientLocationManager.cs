/*
 * Domain service for patient locations over one repository. Every method wraps the repository's
 * outcome in an Ok result, so errors reach callers only as exceptions. Filtered queries are
 * returned unexecuted for the caller to page.
 */
using FluentResults;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.adminpanel.PatientLocation;

public class PatientLocationManager : IPatientLocationManager, ITransientDependency
{
    private readonly IRepository<PatientLocationEntity, Guid> PatientLocationRepository;

    public PatientLocationManager(IRepository<PatientLocationEntity, Guid> patientLocationRepository)
    {
        PatientLocationRepository = patientLocationRepository;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<PatientLocationEntity>> GetAsync(Guid id) =>
        Result.Ok(await PatientLocationRepository.GetAsync(id));

    public async Task<Result<IQueryable<PatientLocationEntity>>> CreateFilteredQuery(string? name)
    {
        var query = await PatientLocationRepository.GetQueryableAsync();
        // A null, empty or whitespace name adds no filter. Otherwise names containing it match, so
        // "ward" matches "East ward".
        return Result.Ok(query.WhereIf(!string.IsNullOrWhiteSpace(name), p => p.Name.Contains(name!)));
    }

    public Task<IQueryable<PatientLocationEntity>> GetQueryableAsync() => PatientLocationRepository.GetQueryableAsync();

    public async Task<Result<PatientLocationEntity>> CreateAsync(PatientLocationEntity patientLocation) =>
        Result.Ok(await PatientLocationRepository.InsertAsync(patientLocation));

    public async Task<Result<PatientLocationEntity>> UpdateAsync(PatientLocationEntity patientLocation, string name)
    {
        // The name is set on the entity before the repository saves it and returns the saved
        // instance.
        patientLocation.SetName(name);
        return Result.Ok(await PatientLocationRepository.UpdateAsync(patientLocation));
    }

    public async Task<Result> DeleteAsync(Guid id)
    {
        // Ok is returned once the repository call completes without throwing.
        await PatientLocationRepository.DeleteAsync(id);
        return Result.Ok();
    }
}
