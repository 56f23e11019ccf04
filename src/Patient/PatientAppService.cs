/*
 * Creates and updates patients through IPatientManager and returns them as PatientDto inside a
 * ResultDto. Creation builds the entity from the input, saves it, and only then records the GLAB
 * mapping. A failed mapping rolls back the current unit of work and returns the mapping's errors
 * instead of the patient.
 */
using GARDENOR.LIS.AntiCorruption.DTOs.PatientMapping;
using GARDENOR.LIS.AntiCorruption.Services;

namespace gardenor.lims.adminpanel.Patient;

/// <summary>
/// Patients as GLAB's patient events create and update them; a patient with a GLAB id is mapped to
/// it in GLAB's anti-corruption layer.
/// </summary>
public class PatientAppService : ApplicationService, IPatientAppService
{
    private readonly IPatientManager PatientManager;

    public PatientAppService(IPatientManager patientManager)
    {
        PatientManager = patientManager;
    }

    public async Task<ResultDto<PatientDto>> CreatePatientAsync(CreatePatientDto input)
    {
        // A given LisPatientId wins, and PatientId is copied in only when it is null. For example,
        // LisPatientId null with PatientId 42 makes 42 the id stored and mapped below.
        input.LisPatientId ??= input.PatientId;
        var patient = await PatientManager.CreateAsync(PatientEntity.Create(input.ToCreatePatientArgs()));
        if (patient.IsFailed)
        {
            return Result.Fail<PatientDto>(patient.Errors).ToResultDto();
        }

        if (input.LisPatientId.HasValue)
        {
            // The mapping service is resolved lazily, so it is only created on this branch.
            var mapping = await LazyServiceProvider.LazyGetRequiredService<IPatientMappingAppService>()
                .CreateAsync(new PatientMappingDto { Id = patient.Value.Id, LisPatientId = input.LisPatientId.Value });
            if (mapping.IsFailed)
            {
                // Rolling back undoes the patient insert so no unmapped patient remains; with no
                // active unit of work, Current is null and this line throws.
                await UnitOfWorkManager.Current!.RollbackAsync();
                return Result.Fail<PatientDto>(mapping.Errors).ToResultDto();
            }
        }

        return Result.Ok(patient.Value.ToPatientDto()).ToResultDto();
    }

    public async Task<ResultDto<PatientDto>> UpdatePatientAsync(Guid id, UpdatePatientDto input)
    {
        var patient = (await PatientManager.GetAsync(id)).Value;
        // The update args carry the route id, and a failed update passes the manager's errors on
        // unchanged.
        var updated = await PatientManager.UpdateAsync(patient, input.ToUpdatePatientArgs(id));
        return updated.IsFailed
            ? Result.Fail<PatientDto>(updated.Errors).ToResultDto()
            : Result.Ok(updated.Value.ToPatientDto()).ToResultDto();
    }
}
