/*
 * Domain service over the doctor repository. It reads doctors, builds filtered queries, and
 * applies each change by calling one DoctorEntity method and then saving the doctor through the
 * repository. Most methods wrap results in a FluentResults Result. A missing doctor is a failed
 * result in GetDoctorByCodeAsync and UpdateAdditionalInfoAsync, but an exception in GetAsync and
 * the two id-list getters. ABP registers the class as transient through ITransientDependency.
 */
using System.Linq.Expressions;
using FluentResults;
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.Args.Doctor;
using gardenor.lims.adminpanel.Args.DoctorArgs;
using gardenor.lims.adminpanel.Localization;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.adminpanel.Doctor;

public class DoctorManager : IDoctorManager, ITransientDependency
{
    /// <summary>
    /// Every read and write in this class goes through this repository.
    /// </summary>
    private readonly IRepository<DoctorEntity, Guid> DoctorRepository;
    /// <summary>
    /// Used only for the not-found messages.
    /// </summary>
    private readonly IStringLocalizer<adminpanelResource> Localizer;

    public DoctorManager(IRepository<DoctorEntity, Guid> doctorRepository, IStringLocalizer<adminpanelResource> localizer)
    {
        DoctorRepository = doctorRepository;
        Localizer = localizer;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<DoctorEntity>> GetAsync(Guid id) => Result.Ok(await DoctorRepository.GetAsync(id));

    public async Task<Result<DoctorEntity?>> FirstOrDefaultAsync(Expression<Func<DoctorEntity, bool>> predicate) =>
        Result.Ok<DoctorEntity?>(await (await DoctorRepository.GetQueryableAsync()).FirstOrDefaultAsync(predicate));

    // Fails when no doctor has the code, so that GLAB's update of an unknown doctor creates it.
    public async Task<Result<DoctorEntity?>> GetDoctorByCodeAsync(string code)
    {
        // FirstOrDefaultAsync always returns Ok, so reading Value here cannot throw.
        var doctor = (await FirstOrDefaultAsync(d => d.Code == code)).Value;
        return doctor == null
            ? Result.Fail<DoctorEntity?>(Localizer["ErrorCode:Adminpanel:414", "Doctor", $"Code: {code}"])
            : Result.Ok<DoctorEntity?>(doctor);
    }

    // Ok(null) when the user is no doctor's login.
    public Task<Result<DoctorEntity?>> GetDoctorByUserIdAsync(Guid userId) => FirstOrDefaultAsync(d => d.UserId == userId);

    public Task<IQueryable<DoctorEntity>> GetQueryableAsync() => DoctorRepository.GetQueryableAsync();

    // Only the filters that are set apply.
    public async Task<Result<IQueryable<DoctorEntity>>> CreateFilteredQuery(DoctorCreateFilteredQueryArgs args)
    {
        // Nothing is executed here. The filters only build the query, which the caller runs.
        var query = await DoctorRepository.GetQueryableAsync();
        return Result.Ok(query
            .WhereIf(args.Ids is { Count: > 0 }, d => args.Ids!.Contains(d.Id))
            .WhereIf(args.UserIds is { Count: > 0 }, d => d.UserId.HasValue && args.UserIds!.Contains(d.UserId.Value))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Code), d => d.Code!.Contains(args.Code!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Name), d => d.Name.Contains(args.Name!) || d.SurName!.Contains(args.Name!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.UserName), d => d.UserName.Contains(args.UserName!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Email), d => d.Email.Contains(args.Email!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.PhoneNumber), d => d.PhoneNumber!.Contains(args.PhoneNumber!))
            .WhereIf(args.IsActive.HasValue, d => d.IsActive == args.IsActive));
    }

    // A doctor without a code gets the next number: the app service builds the login user's generated
    // code and e-mail from it (HandleDuplicatedGeneratedCodeAsync).
    public async Task<Result<DoctorEntity>> CreateAsync(DoctorEntity doctor)
    {
        if (string.IsNullOrWhiteSpace(doctor.Code))
        {
            // Example: with 41 doctors stored, a doctor without a code gets 42. A whitespace-only
            // code also counts as missing.
            doctor.SetCode((await DoctorRepository.GetCountAsync() + 1).ToString());
        }

        return Result.Ok(await DoctorRepository.InsertAsync(doctor));
    }

    public DoctorEntity SetDoctorUserInfo(DoctorEntity doctor, Guid userId, string userName, string email)
    {
        // Changes only the in-memory entity. Nothing is saved until the caller stores it, for
        // example through CreateAsync.
        doctor.SetUserInfo(userId, userName, email);
        return doctor;
    }

    public async Task UpdateDoctorUserAsync(DoctorEntity doctor, Guid userId, string userName, string email)
    {
        doctor.SetUserInfo(userId, userName, email);
        await DoctorRepository.UpdateAsync(doctor);
    }

    public async Task<Result<DoctorEntity>> UpdateCodeAsync(DoctorEntity doctor, string code)
    {
        doctor.SetCode(code);
        return Result.Ok(await DoctorRepository.UpdateAsync(doctor));
    }

    /// <summary>
    /// True when another doctor already holds the code. Leaving out the given id lets an update
    /// keep its own code.
    /// </summary>
    public Task<bool> CheckIfCodeIsNotUnique(Guid id, string code) => DoctorRepository.AnyAsync(d => d.Id != id && d.Code == code);

    // GLAB's update changes only what GLAB keeps of a doctor.
    public async Task<Result<DoctorEntity>> UpdateAsync(DoctorEntity doctor, UpdateDoctorArgs args, bool? isGlabUpdate)
    {
        // Null counts as false, so only an explicit true limits the change to GLAB's fields.
        if (isGlabUpdate == true)
        {
            doctor.UpdateFromGlab(args.Name, args.Password, args.Note, args.PhoneNumber);
        }
        else
        {
            doctor.Update(args);
        }

        return Result.Ok(await DoctorRepository.UpdateAsync(doctor));
    }

    public async Task<Result<DoctorEntity>> ToggleUserActivationAsync(DoctorEntity doctor, bool isActive)
    {
        doctor.SetIsActive(isActive);
        return Result.Ok(await DoctorRepository.UpdateAsync(doctor));
    }

    public async Task<Result<DoctorEntity>> UpdateLastLoginDateAsync(DoctorEntity doctor, DateTime loginDate)
    {
        doctor.SetLastLoginDate(loginDate);
        return Result.Ok(await DoctorRepository.UpdateAsync(doctor));
    }

    public async Task<Result<DoctorEntity>> AddAdditionalInfoAsync(DoctorEntity doctor, AddAdditionalInfoToDoctorArgs args)
    {
        doctor.SetAdditionalInfo(args.AdditionalInfo);
        return Result.Ok(await DoctorRepository.UpdateAsync(doctor));
    }

    public async Task RemoveAdditionalInfoAsync(DoctorEntity doctor)
    {
        doctor.RemoveAdditionalInfo();
        await DoctorRepository.UpdateAsync(doctor);
    }

    public async Task<Result> UpdateAdditionalInfoAsync(Guid doctorId, UpdateAdditionalInfoValueObjectArgs args)
    {
        // FindAsync returns null instead of throwing, which turns an unknown id into a failed
        // result.
        var doctor = await DoctorRepository.FindAsync(doctorId);
        if (doctor == null)
        {
            return Result.Fail(Localizer["ErrorCode:Adminpanel:414", "Doctor", $"Id: {doctorId}"]);
        }

        // The entered values are kept, and a doctor with no field of this type is saved unchanged.
        doctor.UpdateAdditionalInfoType(args);
        await DoctorRepository.UpdateAsync(doctor);
        return Result.Ok();
    }

    // Every doctor in the region takes its new names.
    public async Task<Result> UpdateDoctorAddressAsync(UpdateDoctorAddressArgs args)
    {
        // Loads every doctor of the region at once and saves them one by one. Ok is returned even
        // when no doctor matches.
        foreach (var doctor in await DoctorRepository.GetListAsync(d => d.Address != null && d.Address.RegionId == args.RegionId))
        {
            // Address is non-null for every doctor the filter returns, as SetAddressNames needs.
            doctor.SetAddressNames(args.RegionName, args.CityName, args.StateName, args.CountryName);
            await DoctorRepository.UpdateAsync(doctor);
        }

        return Result.Ok();
    }

    public async Task<Result<List<Guid>>> GetDoctorGlabUsersIdsListAsync(Guid doctorId) =>
        Result.Ok((await DoctorRepository.GetAsync(doctorId)).GlabUsers.Select(g => g.GlabUserId).ToList());

    public async Task<Result<List<Guid>>> GetDoctorSpecialtiesIdsListAsync(Guid doctorId) =>
        Result.Ok((await DoctorRepository.GetAsync(doctorId)).Specialties.Select(s => s.SpecialtyId).ToList());

    public Task DeleteAsync(Guid id) => DoctorRepository.DeleteAsync(id);
}
