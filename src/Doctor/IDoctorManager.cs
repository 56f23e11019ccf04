/*
 * Contract that DoctorManager implements, listing its reads, queries and entity changes. Most
 * members return a FluentResults Result. UpdateDoctorUserAsync, RemoveAdditionalInfoAsync and
 * DeleteAsync return a bare Task, CheckIfCodeIsNotUnique returns a bool, GetQueryableAsync returns
 * a plain query, and SetDoctorUserInfo runs synchronously without saving.
 */
using System.Linq.Expressions;
using FluentResults;
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.Args.Doctor;
using gardenor.lims.adminpanel.Args.DoctorArgs;

namespace gardenor.lims.adminpanel.Doctor;

public interface IDoctorManager
{
    Task<Result<DoctorEntity>> GetAsync(Guid id);

    Task<Result<DoctorEntity?>> FirstOrDefaultAsync(Expression<Func<DoctorEntity, bool>> predicate);

    /// <summary>
    /// Unlike GetDoctorByUserIdAsync, this reports a missing doctor as a failure, not as Ok(null).
    /// </summary>
    Task<Result<DoctorEntity?>> GetDoctorByCodeAsync(string code);

    Task<Result<DoctorEntity?>> GetDoctorByUserIdAsync(Guid userId);

    Task<IQueryable<DoctorEntity>> GetQueryableAsync();

    Task<Result<IQueryable<DoctorEntity>>> CreateFilteredQuery(DoctorCreateFilteredQueryArgs args);

    Task<Result<DoctorEntity>> CreateAsync(DoctorEntity doctor);

    /// <summary>
    /// Returns the same instance it was given, changed in memory.
    /// </summary>
    DoctorEntity SetDoctorUserInfo(DoctorEntity doctor, Guid userId, string userName, string email);

    Task UpdateDoctorUserAsync(DoctorEntity doctor, Guid userId, string userName, string email);

    Task<Result<DoctorEntity>> UpdateCodeAsync(DoctorEntity doctor, string code);

    /// <summary>
    /// True means a doctor other than id already uses the code.
    /// </summary>
    Task<bool> CheckIfCodeIsNotUnique(Guid id, string code);

    Task<Result<DoctorEntity>> UpdateAsync(DoctorEntity doctor, UpdateDoctorArgs args, bool? isGlabUpdate);

    Task<Result<DoctorEntity>> ToggleUserActivationAsync(DoctorEntity doctor, bool isActive);

    Task<Result<DoctorEntity>> UpdateLastLoginDateAsync(DoctorEntity doctor, DateTime loginDate);

    Task<Result<DoctorEntity>> AddAdditionalInfoAsync(DoctorEntity doctor, AddAdditionalInfoToDoctorArgs args);

    Task RemoveAdditionalInfoAsync(DoctorEntity doctor);

    Task<Result> UpdateAdditionalInfoAsync(Guid doctorId, UpdateAdditionalInfoValueObjectArgs args);

    Task<Result> UpdateDoctorAddressAsync(UpdateDoctorAddressArgs args);

    Task<Result<List<Guid>>> GetDoctorGlabUsersIdsListAsync(Guid doctorId);

    Task<Result<List<Guid>>> GetDoctorSpecialtiesIdsListAsync(Guid doctorId);

    Task DeleteAsync(Guid id);
}
