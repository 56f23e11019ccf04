/*
 * Runs the shared lookup and autocomplete tests on the nationality routes, whose select list
 * action uses the plural.
 */
namespace gardenor.lims.adminpanel.Tests;

public class NationalityTests : NamedLookupWithAutoCompleteTests
{
    public NationalityTests(AdminpanelApp app) : base(app)
    {
    }

    protected override string Url => "/api/app/nationality";

    protected override string SelectListAction => "nationalities-select-two-list";

    protected override string Entity => "nationality";
}
