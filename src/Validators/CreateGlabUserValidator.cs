/*
 * Validates input for creating a user of this DTO type. User name, email, password and phone
 * number are all required and capped at identity module lengths. Email must also be well formed.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Volo.Abp.Identity;
using gardenor.lims.adminpanel.GlabUser;
using gardenor.lims.adminpanel.Localization;

namespace gardenor.lims.adminpanel.Validators
{
    public class CreateGlabUserValidator : AbstractValidator<CreateGlabUserDto>
    {
        public CreateGlabUserValidator(IStringLocalizer<adminpanelResource> localizer)
        {
            // NotEmpty already rejects null, and with the default cascade both rules run, so a
            // null user name reports two errors; an empty or whitespace-only string fails NotEmpty
            // only.
            RuleFor(x => x.UserName)
                .NotEmpty()
                .NotNull()
                .MaximumLength(IdentityUserConsts.MaxUserNameLength)
                .WithName(nameof(CreateGlabUserDto.UserName));

            RuleFor(x => x.Email)
                .NotEmpty()
                .NotNull()
                .EmailAddress()
                .MaximumLength(IdentityUserConsts.MaxEmailLength)
                .WithName(nameof(CreateGlabUserDto.Email));

            // The password is checked only for presence and length here; no format or strength
            // rule is applied.
            RuleFor(x => x.Password)
                .NotEmpty()
                .NotNull()
                .MaximumLength(IdentityUserConsts.MaxPasswordLength)
                .WithName(nameof(CreateGlabUserDto.Password));

            RuleFor(x => x.PhoneNumber)
                .NotEmpty()
                .NotNull()
                .MaximumLength(IdentityUserConsts.MaxPhoneNumberLength)
                .WithName(nameof(CreateGlabUserDto.PhoneNumber));
        }
    }
}
