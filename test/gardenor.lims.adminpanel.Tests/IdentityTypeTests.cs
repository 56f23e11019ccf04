/*
 * Runs the shared named-lookup tests against the identity type endpoints, supplying their route,
 * select list action and entity name.
 */
namespace gardenor.lims.adminpanel.Tests;

public class IdentityTypeTests : NamedLookupWithAutoCompleteTests
{
    public IdentityTypeTests(AdminpanelApp app) : base(app)
    {
    }

    protected override string Url => "/api/app/identity-type";

    protected override string SelectListAction => "identity-types-select-two-list";

    protected override string Entity => "identity-type";
}
