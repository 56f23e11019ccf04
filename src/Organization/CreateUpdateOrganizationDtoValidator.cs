/*
 * Validates the organization create/update payload with FluentValidation: the name, email, phone,
 * address line and four location names must be non-empty, and email and password are capped at the
 * identity length limits. Each non-empty failure reports a localized message built from the same
 * resource key, with the field name and "Organization" as its arguments.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using gardenor.lims.adminpanel.Localization;

namespace gardenor.lims.adminpanel.Organization;

public sealed class CreateUpdateOrganizationDtoValidator : AbstractValidator<CreateUpdateOrganizationDto>
{
    public CreateUpdateOrganizationDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        RuleFor(o => o.Name)
            .NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", "Name", "Organization"])
            .WithName("Name");

        // WithMessage attaches only to the NotEmpty check before it, so an over-long email gets
        // the library's default length message with the display name Email.
        RuleFor(o => o.Email)
            .NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", "Email", "Organization"])
            .MaximumLength(IdentityUserConsts.MaxEmailLength)
            .WithName("Email");

        RuleFor(o => o.PhoneNumber)
            .NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", "PhoneNumber", "Organization"])
            .WithName("PhoneNumber");

        // Password has no NotEmpty rule, so null or empty passes, and the length check skips null
        // values.
        RuleFor(o => o.Password)
            .MaximumLength(IdentityUserConsts.MaxPasswordLength)
            .WithName("Password");

        RuleFor(o => o.AddressLine)
            .NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", "AddressLine", "Organization"])
            .WithName("AddressLine");

        RuleFor(o => o.RegionName)
            .NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", "RegionName", "Organization"])
            .WithName("RegionName");

        RuleFor(o => o.CityName)
            .NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", "CityName", "Organization"])
            .WithName("CityName");

        RuleFor(o => o.CountryName)
            .NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", "CountryName", "Organization"])
            .WithName("CountryName");

        RuleFor(o => o.StateName)
            .NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", "StateName", "Organization"])
            .WithName("StateName");
    }
}
