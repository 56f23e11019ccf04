/*
 * Domain service that reads and writes patients through the patient repository, using the title
 * repository only to look up a title's name. Every public method returns an Ok result, and
 * failures arrive as exceptions from the repositories. Create and update fill in a missing title
 * name before saving. The remaining update and delete methods keep the names copied onto patients
 * in step with changes to a region, identity type, nationality or title. Each does this by passing
 * a filter and an in-memory change to ChangePatientsAsync.
 */
using System.Linq.Expressions;
using FluentResults;
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.Args.PatientArgs;
using gardenor.lims.adminpanel.Title;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.adminpanel.Patient;

public class PatientManager : IPatientManager, ITransientDependency
{
    private readonly IRepository<PatientEntity, Guid> PatientRepository;
    private readonly IRepository<TitleEntity, Guid> TitleRepository;

    public PatientManager(IRepository<PatientEntity, Guid> patientRepository, IRepository<TitleEntity, Guid> titleRepository)
    {
        PatientRepository = patientRepository;
        TitleRepository = titleRepository;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<PatientEntity>> GetAsync(Guid id) => Result.Ok(await PatientRepository.GetAsync(id));

    // Ok(null) when the user is no patient's login.
    public async Task<Result<PatientEntity?>> GetPatientByUserIdAsync(Guid userId) =>
        Result.Ok<PatientEntity?>(await (await PatientRepository.GetQueryableAsync()).FirstOrDefaultAsync(p => p.UserId == userId));

    public async Task<Result<PatientEntity>> CreateAsync(PatientEntity patient)
    {
        // Done before the insert so the stored row already carries the title name.
        await FillTitleNameAsync(patient);
        return Result.Ok(await PatientRepository.InsertAsync(patient));
    }

    public async Task<Result<PatientEntity>> UpdateAsync(PatientEntity patient, UpdatePatientArgs args)
    {
        // The args are applied first, so a title newly set by them also gets its name filled.
        patient.Update(args);
        await FillTitleNameAsync(patient);
        return Result.Ok(await PatientRepository.UpdateAsync(patient));
    }

    // A title given by id alone takes the title's name.
    private async Task FillTitleNameAsync(PatientEntity patient)
    {
        // Only a title whose name is null triggers the lookup. If the title id is not found, the
        // name stays null and saving goes ahead.
        if (patient.Title is { TitleName: null } && await TitleRepository.FindAsync(patient.Title.TitleId) is { } title)
        {
            patient.SetTitleName(title.Name);
        }
    }

    public async Task<Result<PatientEntity>> UpdateLastLoginDateAsync(PatientEntity patient, DateTime loginDate)
    {
        patient.SetLastLoginDate(loginDate);
        return Result.Ok(await PatientRepository.UpdateAsync(patient));
    }

    /// <summary>
    /// Matches at most the one patient with this id. An unknown id changes nothing and still
    /// returns Ok.
    /// </summary>
    public Task<Result> UpdateAdditionalInfoAsync(Guid patientId, UpdateAdditionalInfoValueObjectArgs args) =>
        ChangePatientsAsync(p => p.Id == patientId, p => p.UpdateAdditionalInfoType(args));

    // The changes below reach every patient that carries the region, identity type, nationality or title.
    public Task<Result> UpdatePatientAddressAsync(UpdatePatientAdressArgs args) =>
        ChangePatientsAsync(p => p.Address != null && p.Address.RegionId == args.RegionId,
            p => p.SetAddressNames(args.RegionName, args.CityName, args.StateName, args.CountryName));

    public Task<Result> UpdatePatientIdentityTypeAsync(Guid identityTypeId, string name) =>
        ChangePatientsAsync(p => p.IdentityType != null && p.IdentityType.IdentityTypeId == identityTypeId, p => p.SetIdentityTypeName(name));

    /// <summary>
    /// Removes the reference from each patient that holds it; the patients themselves are not
    /// deleted.
    /// </summary>
    public Task<Result> DeletePatientIdentityTypeAsync(Guid identityTypeId) =>
        ChangePatientsAsync(p => p.IdentityType != null && p.IdentityType.IdentityTypeId == identityTypeId, p => p.RemoveIdentityType());

    public Task<Result> UpdatePatientNationalityAsync(Guid nationalityId, string name) =>
        ChangePatientsAsync(p => p.Nationality != null && p.Nationality.NationalityId == nationalityId, p => p.SetNationalityName(name));

    public Task<Result> DeletePatientNationalityAsync(Guid nationalityId) =>
        ChangePatientsAsync(p => p.Nationality != null && p.Nationality.NationalityId == nationalityId, p => p.RemoveNationality());

    public Task<Result> UpdatePatientTitleAsync(Guid titleId, string name) =>
        ChangePatientsAsync(p => p.Title != null && p.Title.TitleId == titleId, p => p.SetTitleName(name));

    public Task<Result> DeletePatientTitleAsync(Guid titleId) =>
        ChangePatientsAsync(p => p.Title != null && p.Title.TitleId == titleId, p => p.RemoveTitle());

    /// <summary>
    /// Loads all matching patients into memory, applies the change and saves each one with its own
    /// update call, in list order. With no match nothing is written and the result is still Ok.
    /// </summary>
    private async Task<Result> ChangePatientsAsync(Expression<Func<PatientEntity, bool>> predicate, Action<PatientEntity> change)
    {
        foreach (var patient in await PatientRepository.GetListAsync(predicate))
        {
            change(patient);
            await PatientRepository.UpdateAsync(patient);
        }

        return Result.Ok();
    }
}
