/*
 * Rejects phlebotomist creation requests whose Name or UserId is empty, reporting each with the
 * localized 412 error text filled in with the field name and "Phlebotomist".
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.Phlebotomist;

public sealed class CreatePhlebotomistDtoValidator : AbstractValidator<CreatePhlebotomistDto>
{
    public CreatePhlebotomistDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        RuleFor(p => p.Name).NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", new object[] { "Name", "Phlebotomist" }])
            .WithName("Name");
        // NotEmpty also fails when UserId holds the default value of its type.
        RuleFor(p => p.UserId).NotEmpty()
            .WithMessage(localizer["ErrorCode:Adminpanel:412", new object[] { "UserId", "Phlebotomist" }])
            .WithName("UserId");
            
    }
}
