/*
 * Validates input for updating a user of this DTO type. User name, email and phone number are
 * required and capped at identity module lengths, and email must be well formed. Unlike the create
 * validator, no password rule is applied.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Volo.Abp.Identity;
using gardenor.lims.adminpanel.GlabUser;
using gardenor.lims.adminpanel.Localization;

namespace gardenor.lims.adminpanel.Validators
{
    public class UpdateGlabUserValidator : AbstractValidator<UpdateGlabUserDto>
    {
        public UpdateGlabUserValidator(IStringLocalizer<adminpanelResource> localizer)
        {
            // NotEmpty and NotNull both fail on null and both run, so a null value yields two
            // errors; whitespace alone fails NotEmpty only.
            RuleFor(x => x.UserName)
                .NotEmpty()
                .NotNull()
                .MaximumLength(IdentityUserConsts.MaxUserNameLength)
                .WithName(nameof(UpdateGlabUserDto.UserName));

            RuleFor(x => x.Email)
                .NotEmpty()
                .NotNull()
                .EmailAddress()
                .MaximumLength(IdentityUserConsts.MaxEmailLength)
                .WithName(nameof(UpdateGlabUserDto.Email));

            RuleFor(x => x.PhoneNumber)
                .NotEmpty()
                .NotNull()
                .MaximumLength(IdentityUserConsts.MaxPhoneNumberLength)
                .WithName(nameof(UpdateGlabUserDto.PhoneNumber));
        }
    }
}
