/*
 * Handles an attachment-updated event by deleting stored files that the update removed. It finds
 * entries in the old attachment list that are absent from the new one, parses them as GUIDs, drops
 * any that fail to parse, and deletes each remaining id through the file service before logging.
 * It also adds the tenant id to the logging scope the base handler builds.
 */
using gardenor.lims.adminpanel.LocalEventArgs.Shared;
using gardenor.lims.filemanagement.Files;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;

namespace gardenor.lims.adminpanel.Shared
{
    public class AttachementUpdatedEventHandler : LocalEventHandlerBase<AttachementUpdatedEventHandler, AttachementUpdatedEto>
    {
        private readonly IFilesAppService FilesAppService;
        public AttachementUpdatedEventHandler(IFilesAppService filesAppService)
        {
            FilesAppService = filesAppService;
        }
        public override async Task ProcessEventAsync(AttachementUpdatedEto eventData, string tenantName)
        {
            // Contains compares the raw strings exactly. Example: old ["id1", "id2", "x"] and new
            // ["id2"] leave "id1" and "x"; "x" fails to parse and becomes Guid.Empty, which is
            // filtered out, so only id1 is deleted.
            var parsedGuidsToBeDeleted = eventData.OldAttachementList
                .Where(x => eventData.NewAttachementList.Contains(x) == false)
                .Select(a => { Guid.TryParse(a, out var guid); return guid; })
                .Where(guid => guid != Guid.Empty)
                .ToList();

            // Deletes run one at a time; an exception from one call stops the remaining deletes
            // and skips the log line.
            foreach (var item in parsedGuidsToBeDeleted)
            {
                await FilesAppService.DeleteAsync(item);
            }

            Logger.LogInformation("Files Deleted Successfully, Service : {service}, Method : {method}", nameof(AttachementUpdatedEventHandler), "HandleEventAsync");
        }

        /// <summary>
        /// Dictionary.Add throws if the base scope already holds a "TenantId" key.
        /// </summary>
        protected override Dictionary<string, string> GetScopeInformation(AttachementUpdatedEto eventData)
        {
            var baseInfo = base.GetScopeInformation(eventData);
            baseInfo.Add("TenantId", eventData.TenantId.ToString());
            return baseInfo;
        }
    }
}
