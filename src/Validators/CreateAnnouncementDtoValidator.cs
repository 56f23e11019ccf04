/*
 * Validates input for creating an announcement. Title must be non-null and must not match the
 * title of any stored announcement. The match ignores case and surrounding spaces. Failure
 * messages are localized error-code strings.
 */
using FluentValidation;
using Volo.Abp.Domain.Repositories;
using Microsoft.Extensions.Localization;
using gardenor.lims.adminpanel.Announcement;
using gardenor.lims.adminpanel.Localization;

namespace gardenor.lims.adminpanel.Validators
{
    public class CreateAnnouncementDtoValidator : AbstractValidator<CreateAnnouncementDto>
    {
        private readonly IRepository<AnnouncementEntity, Guid> AnnouncementRepository;

        public CreateAnnouncementDtoValidator(IRepository<AnnouncementEntity, Guid> announcementRepository, IStringLocalizer<adminpanelResource> localizer)
        {
            AnnouncementRepository = announcementRepository;
            // CascadeMode.Stop skips the repository check once NotNull fails, so Trim never runs
            // on a null title.
            RuleFor(x => x.Title).Cascade(CascadeMode.Stop)
                .NotNull().WithMessage(localizer["ErrorCode:Adminpanel:412", "Title", "Announcement"])
                .Must(NotExistsAnnouncementTitle).WithMessage(localizer["ErrorCode:Adminpanel:410", "Announcement", "Title"]);
        }
        private bool NotExistsAnnouncementTitle(string title)
        {
            // Waits synchronously on the async query and trims and lowercases both sides, so "
            // News " matches a stored "news".
            return !AnnouncementRepository.AnyAsync(o => o.Title.Trim().ToLower() == (title.Trim().ToLower())).Result;
        }
    }
}
