/*
 * Extension methods that convert between service entities, DTOs and command or query args,
 * including the nested question and child-service lists. Each method copies fields one-to-one with
 * no checks or defaults. List members are converted element by element through the matching
 * per-item mapper below: ToServiceDto relies on ToServiceQuestionsDto and
 * ToServiceChildServiceDto, and ToUpdateServiceArgs relies on the Update* item mappers.
 */
using gardenor.lims.adminpanel.Args.Service;
using gardenor.lims.adminpanel.Enums;
using System.Linq;

namespace gardenor.lims.adminpanel.Service {
    public static class ServiceMapper {
        /// <summary>
        /// Questions is enumerated directly, so it must be non-null, while a null ChildService
        /// gives a null child list rather than an empty one.
        /// </summary>
        public static ServiceDto ToServiceDto(this ServiceEntity source) {
            return new ServiceDto(
                source.Id,
                source.Code,
                source.HISCode,
                source.Name,
                source.ServiceType,
                source.Taxable,
                source.Discountable,
                source.PreAuthorization,
                source.Refundable,
                source.IsPrintable,
                source.IsProfile,
                source.IsActive,
                source.Questions.Select(x => x.ToServiceQuestionsDto()).ToList(),
                source.ChildService?.Select(x => x.ToServiceChildServiceDto()).ToList()
                );
        }
        /// <summary>
        /// Builds list-query filter args by copying the eleven filter fields of the list request,
        /// from Code through IsProfile, under the same names.
        /// </summary>
        public static ServiceCreateFilteredQueryArgs ToServiceCreateFilteredQueryArgs(this ServiceGetListDto source) {
            return new ServiceCreateFilteredQueryArgs() {
                Code= source.Code,
                HISCode= source.HISCode,
                Name = source.Name,
                ServiceType = source.ServiceType,
                IsActive=source.IsActive,
                Taxable = source.Taxable,
                Discountable = source.Discountable,
                PreAuthorization = source.PreAuthorization,
                Refundable = source.Refundable,
                IsPrintable = source.IsPrintable,
                IsProfile = source.IsProfile,
            };
        }

        /// <summary>
        /// Null Questions or ChildServices stay null instead of becoming empty lists.
        /// </summary>
        public static UpdateServiceArgs ToUpdateServiceArgs(this CreateUpdateServiceDto source) {
            // Both lists go through the Update* per-item mappers, so every question and child
            // service in the DTO is passed on as update args.
            return new UpdateServiceArgs() {
                Code = source.Code,
                HISCode = source.HISCode,
                Name = source.Name,
                ServiceType = source.ServiceType,
                Taxable = source.Taxable,
                Discountable = source.Discountable,
                PreAuthorization = source.PreAuthorization,
                Refundable = source.Refundable,
                IsPrintable = source.IsPrintable,
                IsProfile = source.IsProfile,
                IsActive = source.IsActive,
                Questions= source.Questions?.Select(x => x.ToUpdateServiceQuestionsArgs()).ToList(),
                ChildServices= source.ChildServices?.Select(x => x.ToUpdateServiceChildServiceArgs())?.ToList(),
            };
        }
        /// <summary>
        /// An export row carries only the service Id, as ServiceId, and the service Name, as
        /// ServiceName.
        /// </summary>
        public static ExportServiceToExcelDto ToExportServiceToExcelDto(this ServiceEntity source) {
            return new ExportServiceToExcelDto() {
                ServiceId = source.Id,
                ServiceName= source.Name,
            };
        }

        /// <summary>
        /// Maps a stored question value object to its DTO by question Id and name.
        /// </summary>
        public static ServiceQuestionsDto ToServiceQuestionsDto(this ServiceQuestionsValueObject source) =>
( new ServiceQuestionsDto(
source.QuestionId,
source.QuestionName)
);

        /// <summary>
        /// The Create and Update question mappers fill QuestionId and QuestionName from the same
        /// DTO in the same way, and differ only in the args type they return.
        /// </summary>
        public static CreateServiceQuestionsArgs ToCreateServiceQuestionsArgs(this CreateUpdateServiceQuestionsDto source) {
            return new CreateServiceQuestionsArgs() {
                QuestionId = source.QuestionId,
                QuestionName = source.QuestionName,
            };
        }
        public static UpdateServiceQuestionsArgs ToUpdateServiceQuestionsArgs(this CreateUpdateServiceQuestionsDto source) {
            return new UpdateServiceQuestionsArgs() {
                QuestionId = source.QuestionId,
                QuestionName = source.QuestionName,
            };
        }

        /// <summary>
        /// Maps a stored child-service value object to its DTO by service Id and name.
        /// </summary>
        public static ServiceChildServiceDto ToServiceChildServiceDto(this ServiceChildServiceValueObject source) =>
(new ServiceChildServiceDto(
   source.ServiceId,
   source.ServiceName)
);
        /// <summary>
        /// The Create and Update child-service mappers copy ServiceId and ServiceName in the same
        /// way, and differ only in the args type they return.
        /// </summary>
        public static CreateServiceChildServicesArgs ToCreateServiceChildServiceArgs(this CreateUpdateServiceChildServiceDto source) {
            return new CreateServiceChildServicesArgs() {
                ServiceId = source.ServiceId,
                ServiceName = source.ServiceName,
            };
        }
        public static UpdateServiceChildServicesArgs ToUpdateServiceChildServiceArgs(this CreateUpdateServiceChildServiceDto source) {
            return new UpdateServiceChildServicesArgs() {
                ServiceId = source.ServiceId,
                ServiceName = source.ServiceName,
            };
        }

        /// <summary>
        /// Turns a full service DTO into a child-service reference: Id becomes ServiceId, Name
        /// becomes ServiceName, and all other fields are dropped.
        /// </summary>
        public static CreateUpdateServiceChildServiceDto ToCreateUpdateServiceChildServiceDto(this ServiceDto source) {
            return new CreateUpdateServiceChildServiceDto {
                ServiceId = source.Id,
                ServiceName = source.Name,
            };
        }

    }
}
