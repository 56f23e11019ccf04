/*
 * Manages the entries that tie a service to a master price list at a set price: paged reads,
 * create, price changes, delete, and Excel export and import. Each call hands the work to a domain
 * manager for list entries, price lists or services, then wraps the FluentResults outcome in a
 * ResultDto. Create, single-price update, and the percentage raise and discount then push the
 * affected service prices into a default price plan through an anti-corruption service. A failure
 * of that push is logged, not returned. Upload reads a sheet whose columns are keyed by localized
 * header names, checks that it names one list, and builds updated or new entries in memory before
 * saving them in one manager call.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.MainPriceListService;
using gardenor.lims.adminpanel.Localization;
using gardenor.lims.adminpanel.MainPriceList;
using gardenor.lims.adminpanel.Service;
using gardenor.lims.adminpanel.Shared;
using GARDENOR.LIS.AntiCorruption.DTOs.ExternalServiceMapping;
using GARDENOR.LIS.AntiCorruption.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;
using Volo.Abp.Domain.Entities;
using Volo.Abp.DependencyInjection;
namespace gardenor.lims.adminpanel.MainPriceListService
{
    public class MainPriceListServiceAppService : ApplicationService, IMainPriceListServiceAppService
    {
        private readonly IMainPriceListServiceManager MainPriceListServiceManager;
        private readonly IMainPriceListManager MainPriceListManager;
        private readonly IServiceManager ServiceManager;
        /// <summary>
        /// Resolves user messages and also the Excel column headers used as row keys, so a sheet is
        /// read correctly only when its headers match the localized strings of the current culture.
        /// </summary>
        private IStringLocalizer<adminpanelResource> Localizer;

        public MainPriceListServiceAppService(IMainPriceListServiceManager mainPriceListServiceManager,
            IMainPriceListManager mainPriceListManager,
            IServiceManager serviceManager,
            IStringLocalizer<adminpanelResource> localizer)
        {
            MainPriceListServiceManager = mainPriceListServiceManager;
            MainPriceListManager = mainPriceListManager;
            ServiceManager = serviceManager;
            Localizer = localizer;
        }

        /// <summary>
        /// Loads one entry through the manager and maps it to a DTO; the result's Value is read
        /// without a failure check, and FluentResults throws on reading Value of a failed result.
        /// </summary>
        public async Task<ResultDto<MainPriceListServiceDto>> GetAsync(Guid id)
        {
            FluentResults.Result<MainPriceListServiceEntity> getResult = await MainPriceListServiceManager.GetAsync(id);
            MainPriceListServiceDto dto = MainPriceListServiceMapper.ToMainPriceListServiceDto(getResult.Value);
            return FluentResults.Result.Ok(dto).ToResultDto();
        }

        public async Task<ResultDto<PagedResultDto<MainPriceListServiceDto>>> GetListAsync(MainPriceListServiceGetListDto input)
        {
            // The filter arguments built from the input carry the price list id, so only entries
            // of that list are queried.
            FluentResults.Result<IQueryable<MainPriceListServiceEntity>> result = await MainPriceListServiceManager.GetQueryableByMainPriceListIdAsync(input.ToMainPriceListServiceCreateFilteredQueryArgs());

            IQueryable<MainPriceListServiceEntity> filteredQuery = result.Value;

            // Counted before sorting and paging, so TotalCount covers every matching row: 250
            // matches with MaxResultCount 10 give 10 items and TotalCount 250.
            int totalCount = await AsyncExecuter.CountAsync(filteredQuery);

            // Maps flattened DTO sort names onto the entity's navigation paths before the dynamic
            // sort is applied.
            var sorting = NormalizeSorting(input.Sorting);
            filteredQuery = filteredQuery
                .ApplySorting(sorting)
                .ApplyPaging(input.SkipCount, input.MaxResultCount);

            // The query runs against the database only here, after sorting and paging are composed
            // onto it.
            List<MainPriceListServiceEntity> entities = await AsyncExecuter.ToListAsync(filteredQuery);
            PagedResultDto<MainPriceListServiceDto> pagedResult = new PagedResultDto<MainPriceListServiceDto>()
            {
                Items = entities.Select(x => MainPriceListServiceMapper.ToMainPriceListServiceDto(x)).ToList(),
                TotalCount = totalCount,
            };
            return FluentResults.Result.Ok(pagedResult).ToResultDto();
        }

        /// <summary>
        /// Returns the ids of all services already on the given list, unpaged, for a selection
        /// control.
        /// </summary>
        public async Task<ResultDto<List<Guid>>> GetMainPriceListServiceSelectTwoListAsync(Guid mainPriceListId)
        {
            MainPriceListServiceGetListDto mainPriceListServiceGetListDto = new MainPriceListServiceGetListDto() { MainPriceListId = mainPriceListId };
            var result = await MainPriceListServiceManager.GetQueryableByMainPriceListIdAsync(mainPriceListServiceGetListDto.ToMainPriceListServiceCreateFilteredQueryArgs());
            var serviceIds = await result.Value.Select(x => x.Service.Id).ToListAsync();
            return FluentResults.Result.Ok(serviceIds).ToResultDto();
        }

        public async Task<ResultDto> CreateAsync(CreateUpdateMainPriceListServiceDto input)
        {
            Result<MainPriceListEntity> mainPriceListResult = await MainPriceListManager.GetAsync(input.MainPriceListId);
            MainPriceListEntity mainPriceListEntity = mainPriceListResult.Value;

            Result<ServiceEntity> serviceResult = await ServiceManager.GetAsync(input.ServiceId);
            ServiceEntity serviceEntity = serviceResult.Value;

            // Copies the list's identity and status fields into value-object arguments that the
            // new entry embeds.
            var mainPriceListArgs = new CreateMainPriceListValueObjectArgs()
            {
                Id = mainPriceListEntity.Id,
                Code = mainPriceListEntity.Code,
                Name = mainPriceListEntity.Name,
                ActiveStatus = mainPriceListEntity.ActiveStatus
            };

            var serviceArgs = new CreateServiceValueObjectArgs()
            {
                Id = serviceEntity.Id,
                Code = serviceEntity.Code,
                HISCode = serviceEntity.HISCode,
                Name = serviceEntity.Name,
                ServiceType = serviceEntity.ServiceType,
                Taxable = serviceEntity.Taxable,
                Discountable = serviceEntity.Discountable,
                PreAuthorization = serviceEntity.PreAuthorization,
                Refundable = serviceEntity.Refundable,
                IsPrintable = serviceEntity.IsPrintable,
                IsProfile = serviceEntity.IsProfile,
                IsActive = serviceEntity.IsActive,
            };

            // A fresh id from the framework's GuidGenerator; the entity is built by its factory
            // from these arguments, not by a constructor.
            CreateMainPriceListServiceArgs args = new CreateMainPriceListServiceArgs()
            {
                Id = GuidGenerator.Create(),
                ServicePrice = input.ServicePrice,
                MainPriceList = mainPriceListArgs,
                Service = serviceArgs
            };

            MainPriceListServiceEntity entity = MainPriceListServiceEntity.Create(args);

            Result<MainPriceListServiceEntity> createResult = await MainPriceListServiceManager.CreateAsync(entity);
            // Returns before syncing, so no price reaches the default plan for a failed create.
            if (createResult.IsFailed) return Result.Fail<MainPriceListServiceDto>(createResult.Errors).ToResultDto();

            // Syncs a single line using the price from the input.
            await SyncDefaultPricePlanPricesAsync(new[] { (input.ServiceId, input.ServicePrice) });

            MainPriceListServiceDto dto = MainPriceListServiceMapper.ToMainPriceListServiceDto(createResult.ValueOrDefault);
            return Result.Ok(dto).ToResultDto();
        }

        public async Task<ResultDto> UpdateServicePriceAsync(Guid id, decimal newPrice)
        {
            // The manager returns the updated entry, and its Service.Id selects the plan line to
            // update with the new price.
            Result<MainPriceListServiceEntity> result = await MainPriceListServiceManager.UpdateServicePriceAsync(id, newPrice);
            if (result.IsFailed) return Result.Fail(result.Errors).ToResultDto();

            await SyncDefaultPricePlanPricesAsync(new[] { (result.Value.Service.Id, newPrice) });

            return Result.Ok().ToResultDto();
        }

        public async Task<ResultDto> RaiseMainPriceListServicesPriceAsync(Guid id, decimal raisePercentage)
        {
            // The percentage is applied inside the manager to the list with this id; the new
            // prices exist only in the database afterwards.
            Result result = await MainPriceListServiceManager.RaiseMainPriceListServicesPriceAsync(id, raisePercentage);
            if (result.IsFailed) return Result.Fail(result.Errors).ToResultDto();

            // The new prices are computed in the manager, so the whole list is read back and
            // synced instead of sending single lines.
            await SyncDefaultPricePlanPricesForListAsync(id);

            return Result.Ok().ToResultDto();
        }
        public async Task<ResultDto> DiscountMainPriceListServicesPriceAsync(Guid id, decimal discountPercentage)
        {
            Result result = await MainPriceListServiceManager.DiscountMainPriceListServicesPriceAsync(id, discountPercentage);
            if (result.IsFailed) return Result.Fail(result.Errors).ToResultDto();

            await SyncDefaultPricePlanPricesForListAsync(id);

            return Result.Ok().ToResultDto();
        }

        /// <summary>
        /// Reloads the service prices of this master list from the database and
        /// pushes them into the default price plan.
        /// </summary>
        private async Task SyncDefaultPricePlanPricesForListAsync(Guid mainPriceListId)
        {
            // Builds the filter arguments directly from the list id, the same filter GetListAsync
            // uses.
            var entriesResult = await MainPriceListServiceManager.GetQueryableByMainPriceListIdAsync(
                new MainPriceListServiceCreateFilteredQueryArgs { MainPriceListId = mainPriceListId });
            // If the entries cannot be loaded, no sync is attempted and the caller is not told.
            if (entriesResult.IsFailed)
                return;

            // Projects only service id and stored price, reading the values just saved by the
            // raise or discount.
            var prices = await entriesResult.Value
                .Select(x => new { x.Service.Id, x.ServicePrice })
                .ToListAsync();

            await SyncDefaultPricePlanPricesAsync(prices.Select(x => (x.Id, x.ServicePrice)));
        }

        private async Task SyncDefaultPricePlanPricesAsync(IEnumerable<(Guid ServiceId, decimal Price)> lines)
        {
            // Materialized with ToList, so the count check and the remote call see the same items.
            var input = new SyncDefaultPricePlanPricesDto
            {
                Services = lines
                    .Select(x => new DefaultPricePlanServicePriceDto { ServiceId = x.ServiceId, PatientPrice = x.Price })
                    .ToList()
            };
            // An empty set, such as a list with no entries, skips the remote call entirely.
            if (input.Services.Count == 0)
                return;

            // Resolved lazily, so the anti-corruption service is created only when there are
            // prices to send.
            var acl = LazyServiceProvider.LazyGetRequiredService<IAntiCorruptionServiceService>();
            var result = await acl.SyncDefaultPricePlanPricesAsync(input);
            // A failed sync is only logged with the line count and joined error messages; the
            // price change already saved stands and the caller still gets success.
            if (result.IsFailed)
            {
                Logger.LogError(
                    "Main price list: syncing {Count} prices into the PritaVik default price plan failed: {Errors}",
                    input.Services.Count,
                    string.Join(", ", result.Errors.Select(x => x.Message)));
            }
        }

        public async Task<ResultDto> DeleteAsync(Guid id)
        {
            // Returns Ok once the manager call completes.
            await MainPriceListServiceManager.DeleteAsync(id);
            return Result.Ok().ToResultDto();
        }

        public async Task<IRemoteStreamContent> ExportAsync(MainPriceListServiceGetListDto input)
        {
            // The page size is raised so that one call returns every matching row. The call runs
            // in process, so the shared page-size cap of other requests is left as it is.
            input.MaxResultCount = Int32.MaxValue;
            PagedResultDto<MainPriceListServiceDto> data = (await GetListAsync(input)).Value;
            // The full service catalog is passed alongside the list rows to the Excel helper.
            List<ExportServiceToExcelDto> services = await (await ServiceManager.GetQueryableAsync())
                .Select(x => x.ToExportServiceToExcelDto())
                .ToListAsync();

            // A unique name in the temp folder keeps concurrent exports from colliding.
            string fileName = Path.GetTempPath() + Guid.NewGuid().ToString() + ".xlsx";

            CoveragePlanExcelHelper.ExportMainPriceListServicesToExcel(data.Items, services, fileName, Localizer);

            // DeleteOnClose removes the temp file when the response stream is disposed, and
            // FileShare.None keeps other handles off it meanwhile.
            var dataStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None, 4096, FileOptions.DeleteOnClose);

            // The client always receives the file under the fixed name data.xlsx.
            return new Volo.Abp.Content.RemoteStreamContent(
                dataStream,
                "data.xlsx");
        }

        public async Task<ResultDto> UploadAsync(IRemoteStreamContent excelSheet)
        {
            // Each row becomes a dictionary keyed by the sheet's header text.
            List<Dictionary<string, object>> excelSheetData = CoveragePlanExcelHelper.ParseMainPriceListXlsxFile(excelSheet.GetStream());

            // Collects the distinct non-blank list names across all rows.
            List<string> mainPriceListNames = excelSheetData
                .Where(x => !string.IsNullOrWhiteSpace(x[Localizer["MainPriceListName"]].ToString()))
                .Select(x => x[Localizer["MainPriceListName"]].ToString())
                .Distinct()
                .ToList();

            // A sheet that names more than one price list is rejected before anything is read or
            // written.
            if (mainPriceListNames.Count() > 1)
                return Result.Fail(L["ErrorCode:Adminpanel:423"]).ToResultDto();

            // When no row names a list, an empty name is looked up.
            string firstMainPriceListName = mainPriceListNames.FirstOrDefault() ?? string.Empty;

            var mainPriceListResult = await MainPriceListManager.GetMainPriceListByNameAsync(firstMainPriceListName);
            if (mainPriceListResult.IsFailed)
            {
                return Result.Fail(mainPriceListResult.Errors).ToResultDto();
            }

            MainPriceListEntity mainPriceListEntity = mainPriceListResult.ValueOrDefault;

            // Loads all entries of the target list once, so the per-row lookups below run in
            // memory.
            var existingServices = (await MainPriceListServiceManager.GetQueryableAsync())
                .Where(s => s.MainPriceList.Id == mainPriceListEntity.Id)
                .ToList();

            // Collects every entry to be saved. Entries already on the list are updated in place;
            // new ones are created for it.
            ConcurrentBag<MainPriceListServiceEntity> servicesToAddOrUpdate = new ConcurrentBag<MainPriceListServiceEntity>();

            // All services are keyed by id, so a row for a service not yet on the list can be
            // turned into a new entry.
            var existingServiceDictionary = await (await ServiceManager.GetQueryableAsync()).ToDictionaryAsync(s => s.Id, s => s);
            // Rows are handled one at a time. Nothing is written until the loop ends, so one
            // throwing row aborts the whole import.
            foreach (var row in excelSheetData)
            {
                // The parse result is not checked here; the next check rejects rows that have a
                // service name but no valid id.
                Guid.TryParse(row[Localizer["ServiceId"]].ToString(), out var serviceId);

                // A row with a service name but an unparsable id stops the whole import with a
                // user-facing error.
                if (!string.IsNullOrWhiteSpace(row[Localizer["ServiceName"]].ToString()) && !Guid.TryParse(row[Localizer["ServiceId"]].ToString(), out var e))
                {
                    throw new UserFriendlyException(Localizer["IneligibleServiceNameForUpdate"]);
                }

                // Matching is by service id, so the row updates the entry for that service on this
                // list.
                var existingService = existingServices.FirstOrDefault(s => s.Service.Id == serviceId);
                if (existingService != null)
                {
                    UpdateMainPriceListService(existingService, row);
                    // Checked before adding, so a second row for a service already collected stops
                    // the import.
                    CheckIfServiceIsDuplicated(servicesToAddOrUpdate, existingService);
                    servicesToAddOrUpdate.Add(existingService);
                }
                else
                {
                    // Rows whose id matches neither an entry on the list nor a known service are
                    // skipped without error.
                    if (existingServiceDictionary.TryGetValue(serviceId, out var serviceEntity))
                    {
                        var newMainPriceListService = CreateMainPriceListService(mainPriceListEntity, serviceEntity, row);
                        CheckIfServiceIsDuplicated(servicesToAddOrUpdate, newMainPriceListService);
                        servicesToAddOrUpdate.Add(newMainPriceListService);
                    }
                }
            }

            // All collected entries are saved in one manager call for the list.
            await MainPriceListServiceManager.UpdateManyMainPriceServicesAsync(mainPriceListEntity.Id, servicesToAddOrUpdate.ToList());

            return FluentResults.Result.Ok().ToResultDto();
        }

        /// <summary>
        /// Entries are compared by service, so a second row for the same service counts as a
        /// duplicate, whether the service is already on the list or new to it.
        /// </summary>
        private void CheckIfServiceIsDuplicated(ConcurrentBag<MainPriceListServiceEntity> servicesToAddOrUpdate, MainPriceListServiceEntity entity)
        {
            // A linear scan of the collected entries, so n rows cost about n²/2 comparisons over
            // the import.
            if (servicesToAddOrUpdate.Any(s => s.Service.Id == entity.Service.Id))
                throw new UserFriendlyException(Localizer["CannotImportDuplicateServices"]);
        }

        private void UpdateMainPriceListService(MainPriceListServiceEntity existingService, Dictionary<string, object> row)
        {
            // Only the price column is read for an existing entry; other columns of the row do not
            // change it.
            decimal servicePrice = ParseDecimal(row[Localizer["ServicePrice"]]);
            existingService.UpdatePrice(servicePrice);
        }

        private MainPriceListServiceEntity CreateMainPriceListService(MainPriceListEntity mainPriceListEntity, ServiceEntity serviceEntity, Dictionary<string, object> row)
        {
            // The new entry takes its price from the row and its list and service details from the
            // loaded entities.
            decimal servicePrice = ParseDecimal(row[Localizer["ServicePrice"]]);
            var mainPriceListArgs = new CreateMainPriceListValueObjectArgs
            {
                Id = mainPriceListEntity.Id,
                Code = mainPriceListEntity.Code,
                Name = mainPriceListEntity.Name,
                ActiveStatus = mainPriceListEntity.ActiveStatus
            };

            var serviceArgs = new CreateServiceValueObjectArgs
            {
                Id = serviceEntity.Id,
                Code = serviceEntity.Code,
                HISCode = serviceEntity.HISCode,
                Name = serviceEntity.Name,
                ServiceType = serviceEntity.ServiceType,
                Taxable = serviceEntity.Taxable,
                Discountable = serviceEntity.Discountable,
                PreAuthorization = serviceEntity.PreAuthorization,
                Refundable = serviceEntity.Refundable,
                IsPrintable = serviceEntity.IsPrintable,
                IsProfile = serviceEntity.IsProfile,
                IsActive = serviceEntity.IsActive
            };

            CreateMainPriceListServiceArgs argsToCreate = new CreateMainPriceListServiceArgs
            {
                Id = GuidGenerator.Create(),
                ServicePrice = servicePrice,
                MainPriceList = mainPriceListArgs,
                Service = serviceArgs
            };

            return MainPriceListServiceEntity.Create(argsToCreate);
        }

        private decimal ParseDecimal(object value)
        {
            // Parsed with the invariant culture, so "1,250.5" reads as 1250.5 whatever the server
            // culture; a null or non-numeric cell throws a FormatException and aborts the import.
            return decimal.Parse(value?.ToString() ?? string.Empty, CultureInfo.InvariantCulture);
        }

        private static string? NormalizeSorting(string? sorting)
        {
            // Null or empty sorting passes through unchanged, leaving the default order.
            if (sorting.IsNullOrEmpty()) return sorting;

            // Only the first matching field is rewritten, case-insensitively, so "ServiceName
            // desc" becomes "Service.Name desc", while a string naming two of these fields has
            // only the first checked one rewritten.
            if (sorting!.Contains("serviceHISCode", StringComparison.OrdinalIgnoreCase))
                return sorting.Replace("serviceHISCode", "Service.HISCode", StringComparison.OrdinalIgnoreCase);

            if (sorting.Contains("serviceName", StringComparison.OrdinalIgnoreCase))
                return sorting.Replace("serviceName", "Service.Name", StringComparison.OrdinalIgnoreCase);

            if (sorting.Contains("serviceCode", StringComparison.OrdinalIgnoreCase))
                return sorting.Replace("serviceCode", "Service.Code", StringComparison.OrdinalIgnoreCase);

            if (sorting.Contains("serviceType", StringComparison.OrdinalIgnoreCase))
                return sorting.Replace("serviceType", "Service.ServiceType", StringComparison.OrdinalIgnoreCase);


            return sorting;
        }
    }
}
