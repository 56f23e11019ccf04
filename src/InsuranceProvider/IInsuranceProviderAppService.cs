/*
 * Declares the insurance-provider operations. They cover lookups by id, login user id, code and
 * GLAB code, paged and select lists, autocomplete, and a form of one provider for update. They
 * also cover create, update, activation, deactivation, deletion and a paged list of a provider's
 * logs.
 */
namespace gardenor.lims.adminpanel.InsuranceProvider;

public interface IInsuranceProviderAppService : IApplicationService
{
    Task<ResultDto<InsuranceProviderDto>> GetAsync(Guid id);

    Task<ResultDto<PagedResultDto<InsuranceProviderDto>>> GetListAsync(InsuranceProviderGetListDto input);

    Task<ResultDto<InsuranceProviderDto>> GetByUserIdAsync(Guid id);

    Task<ResultDto<InsuranceProviderDto>> GetInsuranceProviderByCodeAsync(string code);

    Task<ResultDto<InsuranceProviderDto>> GetInsuranceProviderByGlabCodeAsync(string code);

    /// <summary>
    /// isGlabSync defaults to false, so ordinary callers leave it out.
    /// </summary>
    Task<ResultDto<InsuranceProviderDto>> CreateAsync(CreateInsuranceProviderDto input, bool isGlabSync = false);

    Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetInsuranceProviderNamesForAutoCompleteAsync(string term);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetInsuranceProvidersSelectTwoListAsync();

    Task<ResultDto<UpdateInsuranceProviderDto>> GetInsuranceProviderForUpdateAsync(Guid id);

    /// <summary>
    /// isGlabUpdate is a nullable bool defaulting to false, so an implementation can also receive
    /// null.
    /// </summary>
    Task<ResultDto<InsuranceProviderDto>> UpdateAsync(Guid id, UpdateInsuranceProviderDto input, bool? isGlabUpdate = false);

    /// <summary>
    /// DeleteAsync returns a bare Task instead of a ResultDto.
    /// </summary>
    Task DeleteAsync(Guid id);

    Task<ResultDto<InsuranceProviderDto>> ActivateInsuranceProviderAsync(Guid id);

    Task<ResultDto<InsuranceProviderDto>> DeactivateInsuranceProviderAsync(Guid id);

    Task<ResultDto<PagedResultDto<InsuranceProviderLogDto>>> GetInsuranceProviderLogsListAsync(InsuranceProviderLogsGetListDto input);
}
