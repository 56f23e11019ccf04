/*
 * Exposes patient locations through an application service that hands all entity work to the
 * injected manager and returns results wrapped by ToResultDto. Each get, create and update checks
 * the manager's result and turns its errors into a failed result instead of throwing. Successful
 * entities are turned into DTOs by the mapper extension methods. The list and lookup methods build
 * on queryables from the manager and run them here.
 */
using FluentResults;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace gardenor.lims.adminpanel.PatientLocation;

public class PatientLocationAppService : ApplicationService, IPatientLocationAppService

{
    private readonly IPatientLocationManager PatientLocationManager;

    public PatientLocationAppService(IPatientLocationManager patientLocationManager)
    {
        PatientLocationManager = patientLocationManager;
    }

    /// <summary>
    /// A new Guid is made here for each create, so the input carries only the name.
    /// </summary>
    public async Task<ResultDto<PatientLocationDto>> CreateAsync(CreateUpdatePatientLocationDto input)
    {
        var patientLocationEntity = PatientLocationEntity.Create(
            Guid.NewGuid(),
            input.Name);

        var entity = await PatientLocationManager.CreateAsync(patientLocationEntity);
        if (entity.IsFailed) return Result.Fail<PatientLocationDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.ValueOrDefault.ToPatientLocationDto()).ToResultDto();
    }

    public async Task DeleteAsync(Guid id)
    {
        await PatientLocationManager.DeleteAsync(id);
    }

    public async Task<ResultDto<PatientLocationDto>> GetAsync(Guid id)
    {
        var entity = await PatientLocationManager.GetAsync(id);
        if (entity.IsFailed) return Result.Fail<PatientLocationDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.ValueOrDefault.ToPatientLocationDto()).ToResultDto();
    }

    /// <summary>
    /// The location is loaded first so the manager updates an existing entity. If that load fails,
    /// its errors are returned and UpdateAsync is never called.
    /// </summary>
    public async Task<ResultDto<PatientLocationDto>> UpdateAsync(Guid id, CreateUpdatePatientLocationDto input)
    {
        var patientLocationResult = await PatientLocationManager.GetAsync(id);
        if (patientLocationResult.IsFailed) return Result.Fail<PatientLocationDto>(patientLocationResult.Errors).ToResultDto();

        // Reading Value is safe here because the failed case has already returned.
        var patientLocationEntity = patientLocationResult.Value;

        var entity = await PatientLocationManager.UpdateAsync(patientLocationEntity, input.Name);
        if (entity.IsFailed) return Result.Fail<PatientLocationDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.ValueOrDefault.ToPatientLocationDto()).ToResultDto();
    }

    public async Task<ResultDto<PagedResultDto<PatientLocationDto>>> GetListAsync(PatientLocationGetListDto input)
    {
        var filteredQuery = (await PatientLocationManager.CreateFilteredQuery(input.Name)).Value;

        // The count is taken before sorting and paging, so TotalCount covers every filtered match.
        // For example, with 45 matches, SkipCount 20 and MaxResultCount 10, Items holds 10 entries
        // and TotalCount is 45.
        var totalCount = await AsyncExecuter.CountAsync(filteredQuery);

        filteredQuery = filteredQuery.ApplySorting(input.Sorting);

        filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);

        var entities = await AsyncExecuter.ToListAsync(filteredQuery);

        var resultDto = new PagedResultDto<PatientLocationDto>()
        {
            Items = entities.Select(x => x.ToPatientLocationDto()).ToList(),
            TotalCount = totalCount
        };

        return Result.Ok(resultDto).ToResultDto();
    }

    public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetPatientLocationsSelectTwoListAsync()
    {
        // No filter or paging is applied, so every location is sent to the select list.
        var filteredQuery = await PatientLocationManager.GetQueryableAsync();

        var entities = await filteredQuery.Select(c => new SelectTwoDto<Guid>
        {
            Id = c.Id,
            Text = c.Name
        })
            .ToListAsync();

        return Result.Ok(entities).ToResultDto();
    }

    /// <summary>
    /// Only the name is returned, in the same DTO shape that create and update accept.
    /// </summary>
    public async Task<ResultDto<CreateUpdatePatientLocationDto>> GetPatientLocationForUpdateAsync(Guid id)
    {
        var entity = await PatientLocationManager.GetAsync(id);
        if (entity.IsFailed) return Result.Fail<CreateUpdatePatientLocationDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.ValueOrDefault.ToCreateUpdatePatientLocationDto()).ToResultDto();
    }

    public async Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>>
        GetPatientLocationNamesForAutoCompleteAsync(
            string term)
    {
        var filteredQuery = await PatientLocationManager.GetQueryableAsync();

        // Both sides are trimmed and lowercased, so the term " Ward " matches "East ward".
        var patientLocations = filteredQuery.Where(x =>
                x.Name.Trim().ToLower().Contains(term.Trim().ToLower())
            )
            .Select(x => new SelectTwoDto<Guid>
            {
                Id = x.Id,
                Text = x.Name
            }).ToList();

        // TotalCount equals the number of results returned, because there is no paging here.
        var resultDto = new PagedResultSelectDto<SelectTwoDto<Guid>>()
        {
            Results = patientLocations,
            TotalCount = patientLocations.Count
        };

        return Result.Ok(resultDto).ToResultDto();
    }
}
