namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// Runs the shared lookup tests against the patient location endpoints.
/// </summary>
public class PatientLocationTests : NamedLookupWithAutoCompleteTests
{
    public PatientLocationTests(AdminpanelApp app) : base(app)
    {
    }

    protected override string Url => "/api/app/patient-location";

    protected override string SelectListAction => "patient-locations-select-two-list";

    protected override string Entity => "patient-location";
}
