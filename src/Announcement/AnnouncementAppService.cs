/*
 * Provides CRUD for announcements on top of ABP's CrudAppService, adding list filters, an
 * autocomplete lookup, and create and update flows that take an optional image. When an image is
 * sent, it is uploaded and registered through the file service, and the new file record's id
 * becomes the announcement's ImagePath before the base create or update runs. After the save call
 * returns, a distributed event with the saved values is published. In that event, ImagePath is
 * turned into a download URL built from configured options and the current tenant's name.
 */
using gardenor.lims.adminpanel.Permissions;
using gardenor.lims.adminpanel.EventArgs.Announcement;
using Volo.Abp.EventBus.Local;
using Volo.Abp.EventBus.Distributed;
using System.Threading.Tasks;
using System;
using System.Linq;
using Volo.Abp.Application.Services;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using Volo.Abp.Domain.Repositories;
using System.Collections.Generic;
using gardenor.lims.filemanagement.Files;
using Volo.Abp.Content;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using gardenor.lims.adminpanel.Options;
using Volo.Abp.Application.Dtos;

namespace gardenor.lims.adminpanel.Announcement
{
    public class AnnouncementAppService : CrudAppService<AnnouncementEntity, AnnouncementDto, Guid, AnnouncementGetListDto, CreateAnnouncementDto, UpdateAnnouncementDto>, IAnnouncementAppService
    {
        /// <summary>
        /// Carries the create and update events to other services once an announcement has been
        /// saved.
        /// </summary>
        private readonly IDistributedEventBus DistributedEventBus;
        /// <summary>
        /// Handles the two-step image storage: a raw upload, then a file record whose id is kept on
        /// the announcement.
        /// </summary>
        private readonly IFilesAppService FilesAppService;
        public AnnouncementAppService(IRepository<AnnouncementEntity, Guid> repository,IDistributedEventBus distributedEventBus, IFilesAppService filesAppService) : base(repository)
        {
            DistributedEventBus = distributedEventBus;
            FilesAppService = filesAppService;
        }
        /// <summary>
        /// Adds optional filters to the base query. A null Active flag leaves activity unfiltered.
        /// A null or empty AnnouncementIds list applies no id restriction rather than returning
        /// nothing.
        /// </summary>
        protected override async Task<IQueryable<AnnouncementEntity>> CreateFilteredQueryAsync(
            AnnouncementGetListDto input
        )
        {
            var query = await base.CreateFilteredQueryAsync(input);

            query = query.WhereIf<AnnouncementEntity>(
                input.Active != null,
                x =>
                    x.Active
                        == input.Active.Value
            );

            query = query.WhereIf<AnnouncementEntity>(
                input.AnnouncementIds != null && input.AnnouncementIds.Count() > 0,
                x =>
                    input.AnnouncementIds.Contains(x.Id)
            );

            return query;
        }

        /// <summary>
        /// Returns every match with no paging, so the reported total is simply the size of the
        /// returned list. A blank or whitespace term returns all announcements. Both sides are
        /// lowercased and trimmed, so the term " News " matches the title "Latest news".
        /// </summary>
        public async Task<PagedResultSelectDto<SelectTwoDto<Guid>>> GetAnnouncementListForAutoCompleteAsync(
            string term
        )
        {
            var query = await Repository.GetQueryableAsync();

            var entityList = await AsyncExecuter.ToListAsync(
                query.WhereIf<AnnouncementEntity>(
                    !string.IsNullOrWhiteSpace(term),
                    x =>
                        x.Title.ToLower().Trim()
                            .Contains(
                                term.ToLower().Trim()
                            )
                )
            );

            var entityDto =
                ObjectMapper.Map<
                    List<AnnouncementEntity>,
                    List<SelectTwoDto<Guid>>
                >(entityList);

            return new PagedResultSelectDto<SelectTwoDto<Guid>>(
                entityList.Count(),
                entityDto
            );
        }

        public async Task<UpdateAnnouncementDto> GetUpdateAnnouncementDtoAsync(Guid id)
        {
            // Passing true loads details with the entity. ABP's GetAsync throws when no
            // announcement has this id, so callers get an error rather than a null DTO.
            var announcementEntity = await Repository.GetAsync(id, true);
            return ObjectMapper.Map<AnnouncementEntity, UpdateAnnouncementDto>(announcementEntity);

        }


        public async Task<AnnouncementDto> CreateAnnouncementWithImageAsync(CreateAnnouncementDto input)
        {

            // A null or zero-length image skips storage, and whatever ImagePath the caller
            // supplied is kept.
            if (input.Image != null && input.Image.ContentLength != 0)
            {
                FileUploadDto upload = await FilesAppService.Upload(input.Image);
                FilesDto file = await FilesAppService.CreateAsync(
                    new filemanagement.Files.CreateUpdateFilesDto()
                    {
                        FilePath = upload.FileName,
                        OriginalName = upload.OriginalName,
                        ContentType = upload.ContentType,
                    }
                );

                // Stores the file record id, not the uploaded file name. GetImageUrl later appends
                // this id to the download address.
                input.ImagePath = file.Id.ToString();
            }

            // The event is published only if this create returns without throwing.
            var announcementDto = await CreateAsync(input);

            await PublishCreateAnnouncementEtoAsync(announcementDto, input.Image);

            return announcementDto;   
        }

        public async Task<AnnouncementDto> UpdateAnnouncementWithImageAsync(UpdateAnnouncementDto input)
        {

            // Same image handling as the create flow. Without a new image, the ImagePath from the
            // input is sent to the update unchanged.
            if (input.Image != null && input.Image.ContentLength != 0)
            {
                FileUploadDto upload = await FilesAppService.Upload(input.Image);
                FilesDto file = await FilesAppService.CreateAsync(
                    new filemanagement.Files.CreateUpdateFilesDto()
                    {
                        FilePath = upload.FileName,
                        OriginalName = upload.OriginalName,
                        ContentType = upload.ContentType,
                    }
                );

                input.ImagePath = file.Id.ToString();
            }

            // The key comes from the DTO itself, so input.Id must identify an existing
            // announcement.
            var announcementDto = await UpdateAsync(input.Id,input);

            await PublishUpdateAnnouncementEtoAsync(announcementDto, input.Image);

            return announcementDto;
        }

        private async Task PublishCreateAnnouncementEtoAsync(AnnouncementDto announcementDto, IRemoteStreamContent image)
        {
            // Tenant is the current tenant id, which is null when running on the host side.
            await DistributedEventBus.PublishAsync(
                    new CreateAnnouncementEto
                    {
                        Id = announcementDto.Id,
                        Tenant = CurrentTenant.Id,
                        Title = announcementDto.Title,
                        Description = announcementDto.Description,
                        Content = announcementDto.Content,
                        ImagePath = announcementDto.ImagePath != null
                            ? GetImageUrl(announcementDto.ImagePath)
                            : announcementDto.ImagePath,
                        Active = announcementDto.Active,
                    }
                );

            Logger.LogInformation(
                "CreateAnnouncementEvent Bublished by Service : {service}, Method : {method}",
                nameof(AnnouncementAppService),
                nameof(this.CreateAnnouncementWithImageAsync)
            );
        }
        
        /// <summary>
        /// Builds a download link by filling the tenant placeholder in the configured
        /// DownloadFileApiUrl and appending the file id. With the template "{0}.host/download/" and
        /// tenant "t1", the result is "t1.host/download/" plus the id.
        /// </summary>
        private string GetImageUrl(string imageId)
        {
            var fileOptions = LazyServiceProvider.LazyGetRequiredService<
                IOptions<FilemanagementApiOptions>
            >();
            string imageUrl = fileOptions.Value.DownloadFileApiUrl;

            // The whole "{0}." is removed when no named tenant is available, so host requests get
            // "host/download/" with no leading dot.
            imageUrl = imageUrl.Replace(
                "{0}.",
                (
                    CurrentTenant.IsAvailable
                    && !(string.IsNullOrEmpty(CurrentTenant.Name))
                )
                    ? CurrentTenant.Name + "."
                    : string.Empty
            );

            // The id is appended directly, so the configured URL must already end where the id
            // belongs.
            return imageUrl + imageId;
        }

        private async Task PublishUpdateAnnouncementEtoAsync(AnnouncementDto announcementDto, IRemoteStreamContent image)
        {
            // Mirrors the create event but sends UpdateAnnouncementEto, again with ImagePath
            // converted to a full URL when present.
            await DistributedEventBus.PublishAsync(
                    new UpdateAnnouncementEto
                    {
                        Id = announcementDto.Id,
                        Tenant = CurrentTenant.Id,
                        Title = announcementDto.Title,
                        Description = announcementDto.Description,
                        Content = announcementDto.Content,
                        ImagePath = announcementDto.ImagePath != null
                            ? GetImageUrl(announcementDto.ImagePath)
                            : announcementDto.ImagePath,
                        Active = announcementDto.Active,
                    }
                );

            // Records which public method led to this publish, for tracing events back to
            // requests.
            Logger.LogInformation(
                "UpdateAnnouncementEvent Bublished by Service : {service}, Method : {method}",
                nameof(AnnouncementAppService),
                nameof(this.UpdateAnnouncementWithImageAsync)
            );
        }
    }
}
