/*
 * Declares FluentValidation input rules for branch create and update requests. Both validators
 * require the same eight fields to be non-empty: name, address, latitude, longitude and the four
 * region names. Every failure uses the localized message with the key ErrorCode:Adminpanel:412,
 * formatted with the field's localized title and the branch title, and WithName sets the display
 * name of the field. The [UsedImplicitly] attribute tells JetBrains analyzers that each class is
 * used without direct references in code.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Localization;
using JetBrains.Annotations;
using Microsoft.Extensions.Localization;

namespace gardenor.lims.adminpanel.Branch;

/***************************************************************
***************************************************************
   ***************************************************************
      Validators Of Branches
   ***************************************************************
***************************************************************
***************************************************************/

[UsedImplicitly]
public sealed class CreateBranchDtoValidator : AbstractValidator<CreateBranchDto>
{
    /// <summary>
    /// Titles and messages are looked up once, when the validator is built, so they follow the
    /// culture that is current at that moment.
    /// </summary>
    public CreateBranchDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        // Null, empty and whitespace-only names all fail this rule.
        RuleFor(b => b.Name)
            .NotEmpty()
            .WithName(localizer["NameTitle"])
            .WithMessage(localizer["ErrorCode:Adminpanel:412", localizer["NameTitle"], localizer["BranchTitle"]]);

        RuleFor(b => b.Address)
            .NotEmpty()
            .WithName(localizer["AddressTitle"])
            .WithMessage(localizer["ErrorCode:Adminpanel:412", localizer["AddressTitle"], localizer["BranchTitle"]]);

        // NotEmpty also fails on a type's default value, so if Latitude is numeric, a value of 0
        // is rejected as missing, not only null.
        RuleFor(b => b.Latitude)
            .NotEmpty()
            .WithName(localizer["LatitudeTitle"])
            .WithMessage(localizer["ErrorCode:Adminpanel:412", localizer["LatitudeTitle"], localizer["BranchTitle"]]);

        RuleFor(b => b.Longitude)
            .NotEmpty()
            .WithName(localizer["LongitudeTitle"])
            .WithMessage(localizer["ErrorCode:Adminpanel:412", localizer["LongitudeTitle"], localizer["BranchTitle"]]);

        RuleFor(b => b.RegionName)
            .NotEmpty()
            .WithName(localizer["RegionNameTitle"])
            .WithMessage(localizer["ErrorCode:Adminpanel:412", localizer["RegionNameTitle"], localizer["BranchTitle"]]);

        RuleFor(b => b.CityName)
            .NotEmpty()
            .WithName(localizer["CityNameTitle"])
            .WithMessage(localizer["ErrorCode:Adminpanel:412", localizer["CityNameTitle"], localizer["BranchTitle"]]);

        RuleFor(b => b.CountryName)
            .NotEmpty()
            .WithName(localizer["CountryNameTitle"])
            .WithMessage(localizer["ErrorCode:Adminpanel:412", localizer["CountryNameTitle"],
                localizer["BranchTitle"]]);

        // Rules run in the order they are declared, which also sets the order of the reported
        // errors.
        RuleFor(b => b.StateName)
            .NotEmpty()
            .WithName(localizer["StateNameTitle"])
            .WithMessage(localizer["ErrorCode:Adminpanel:412", localizer["StateNameTitle"], localizer["BranchTitle"]]);
    }
}

[UsedImplicitly]
public sealed class UpdateBranchDtoValidator : AbstractValidator<UpdateBranchDto>
{
    /// <summary>
    /// Applies exactly the same eight rules and messages as the create validator. A change to one
    /// rule set has to be repeated in the other to keep create and update consistent.
    /// </summary>
    public UpdateBranchDtoValidator(IStringLocalizer<adminpanelResource> localizer)
    {
        RuleFor(b => b.Name)
            .NotEmpty()
            .WithName(localizer["NameTitle"])
            .WithMessage(localizer["ErrorCode:Adminpanel:412", localizer["NameTitle"], localizer["BranchTitle"]]);

        RuleFor(b => b.Address)
            .NotEmpty()
            .WithName(localizer["AddressTitle"])
            .WithMessage(localizer["ErrorCode:Adminpanel:412", localizer["AddressTitle"], localizer["BranchTitle"]]);

        RuleFor(b => b.Latitude)
            .NotEmpty()
            .WithName(localizer["LatitudeTitle"])
            .WithMessage(localizer["ErrorCode:Adminpanel:412", localizer["LatitudeTitle"], localizer["BranchTitle"]]);

        RuleFor(b => b.Longitude)
            .NotEmpty()
            .WithName(localizer["LongitudeTitle"])
            .WithMessage(localizer["ErrorCode:Adminpanel:412", localizer["LongitudeTitle"], localizer["BranchTitle"]]);

        RuleFor(b => b.RegionName)
            .NotEmpty()
            .WithName(localizer["RegionNameTitle"])
            .WithMessage(localizer["ErrorCode:Adminpanel:412", localizer["RegionNameTitle"], localizer["BranchTitle"]]);

        RuleFor(b => b.CityName)
            .NotEmpty()
            .WithName(localizer["CityNameTitle"])
            .WithMessage(localizer["ErrorCode:Adminpanel:412", localizer["CityNameTitle"], localizer["BranchTitle"]]);

        RuleFor(b => b.CountryName)
            .NotEmpty()
            .WithName(localizer["CountryNameTitle"])
            .WithMessage(localizer["ErrorCode:Adminpanel:412", localizer["CountryNameTitle"],
                localizer["BranchTitle"]]);

        RuleFor(b => b.StateName)
            .NotEmpty()
            .WithName(localizer["StateNameTitle"])
            .WithMessage(localizer["ErrorCode:Adminpanel:412", localizer["StateNameTitle"], localizer["BranchTitle"]]);
    }
}
