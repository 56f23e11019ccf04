/*
 * Validates the create and update DTOs of a main price list with FluentValidation and gives
 * localized error 412 messages that name the field and the MainPriceList entity. Create requires a
 * non-empty Code and Name, while update checks Name only.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.MainPriceList;
public sealed class CreateMainPriceListDtoValidator : AbstractValidator<CreateMainPriceListDto>
{
    public CreateMainPriceListDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        // The localizer fills the field and entity names in as format arguments, and WithName sets
        // the property name that a failure reports.
        RuleFor(c => c.Code).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "Code", "MainPriceList"]).WithName("Code");
        RuleFor(c => c.Name).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "Name", "MainPriceList"]).WithName("Name");
        RuleFor(c => c.Name).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "Name", "MainPriceList"]).WithName("Name");
    }
}

/// <summary>
/// Update has no rule for Code, so an update request passes with an empty Code as long as Name is
/// filled.
/// </summary>
public sealed class UpdateMainPriceListDtoValidator : AbstractValidator<UpdateMainPriceListDto>
{
    public UpdateMainPriceListDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        RuleFor(c => c.Name).NotEmpty().WithMessage(localizer["ErrorCode:Adminpanel:412", "Name", "MainPriceList"]).WithName("Name");
    }
}
