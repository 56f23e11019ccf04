/*
 * Requires a branch testing unit create or update request to have a Name that is not null, empty
 * or whitespace.
 */
using FluentValidation;
using gardenor.lims.adminpanel.Branch.TestingUnit;

namespace gardenor.lims.adminpanel.Validators
{
    public class TestingUnitValidator : AbstractValidator<CreateUpdateBranchTestingUnitDto>
    {
        public TestingUnitValidator()
        {
            RuleFor(x => x.Name)
                .NotEmpty()
                .NotNull()
                .WithName(nameof(CreateUpdateBranchTestingUnitDto.Name));
        }
    }
}
