/*
 * Contract for working with a list's priced services: reading and paging them, adding them,
 * repricing one or all of them, removing them, and moving them to and from an uploaded sheet.
 * Every method except the export wraps its outcome in a ResultDto, and the export returns its file
 * as remote stream content.
 */
namespace gardenor.lims.adminpanel.MainPriceListService;

public interface IMainPriceListServiceAppService : IApplicationService
{
    Task<ResultDto<MainPriceListServiceDto>> GetAsync(Guid id);

    Task<ResultDto<PagedResultDto<MainPriceListServiceDto>>> GetListAsync(MainPriceListServiceGetListDto input);

    Task<ResultDto<List<Guid>>> GetMainPriceListServiceSelectTwoListAsync(Guid mainPriceListId);

    Task<ResultDto> CreateAsync(CreateUpdateMainPriceListServiceDto input);

    Task<ResultDto> UpdateServicePriceAsync(Guid id, decimal newPrice);

    Task<ResultDto> RaiseMainPriceListServicesPriceAsync(Guid id, decimal raisePercentage);

    Task<ResultDto> DiscountMainPriceListServicesPriceAsync(Guid id, decimal discountPercentage);

    Task<ResultDto> DeleteAsync(Guid id);

    Task<IRemoteStreamContent> ExportAsync(MainPriceListServiceGetListDto input);

    Task<ResultDto> UploadAsync(IRemoteStreamContent excelSheet);
}
