/*
 * Publishes patient create and update events and checks the results in the Patients table through
 * TestDatabase.QueryAsync, polled with GlabAnalysisTests.EventuallyAsync. Each test first creates
 * a title over HTTP whose code is a fresh id, so the event's titleId can match it.
 * CreatedPatientAsync publishes a create and waits for the row. The tests then send an update, or
 * rename and delete the title over HTTP, and read the row again.
 */
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// GLAB's patient events sent to the program through RabbitMQ, and title changes reaching the
/// patients. No endpoint serves patients, so they are read from the database.
/// </summary>
[Collection(AppCollection.Name)]
public class GlabPatientTests
{
    /// <summary>
    /// The routing-key prefix. The event class name is added to it for each publish.
    /// </summary>
    private const string Events = "gardenor.lims.adminpanel.GlabPatient.";

    private readonly HttpClient Client;

    public GlabPatientTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    // A GLAB id that no other test uses.
    private static int NewId() => Random.Shared.Next(1_000_000, int.MaxValue);

    // A title whose code is its GLAB title id.
    private async Task<(string Id, int Code, string Name)> TitleAsync()
    {
        // One number serves as the title's code and as the suffix of its name. For code 1234567
        // the name is "Title1234567".
        var code = NewId();
        var value = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync("/api/app/title", new { name = "Title" + code, code = code.ToString() }));
        return (value.GetProperty("id").GetString()!, code, "Title" + code);
    }

    /// <summary>
    /// Builds the event body. titleName is optional, mobileNumber is always null, and userName is
    /// "p" plus the code, so it is unique per patient.
    /// </summary>
    private static object Patient(int code, string firstName, int titleId, string? titleName = null) => new
    {
        code = code.ToString(), titleId, titleName, firstName, middleName = "M", lastName = "L", dateOfBirth = new DateTime(1990, 5, 6),
        gender = 1, mobileNumber = (string?)null, password = "1q2w3E*", userName = "p" + code, tenantName = "",
    };

    // The patient with the GLAB id once the condition holds, as handlers run when their messages arrive.
    private static async Task<Dictionary<string, object>> PatientAsync(int lisPatientId, Func<Dictionary<string, object>, bool> done)
    {
        // The id is passed as a query parameter. The poll waits for exactly one row that also
        // meets done, for up to ten seconds.
        var rows = await GlabAnalysisTests.EventuallyAsync(
            () => TestDatabase.QueryAsync("SELECT * FROM \"Patients\" WHERE \"LisPatientId\" = @id", ("id", lisPatientId)),
            r => r.Count == 1 && done(r[0]));
        // When the poll times out, the final rows are returned anyway, and Assert.Single fails if
        // their count is not 1.
        return Assert.Single(rows);
    }

    private async Task<(int Code, (string Id, int Code, string Name) Title)> CreatedPatientAsync()
    {
        var title = await TitleAsync();
        var code = NewId();
        // The event names the title "GlabTitle", which is not the title's stored name. The first
        // test expects the created row to keep that event name.
        await EventQueue.PublishAsync(Events + "GlabPatientCreatedEto", Patient(code, "First", title.Code, "GlabTitle"));
        // The condition is always true, so this only waits until the row exists.
        await PatientAsync(code, _ => true);
        return (code, title);
    }

    [Fact]
    public async Task A_patient_created_in_GLAB_is_kept_and_GLABs_update_changes_it()
    {
        var (code, title) = await CreatedPatientAsync();
        var created = await PatientAsync(code, _ => true);

        await EventQueue.PublishAsync(Events + "GlabPatientUpdatedEto", Patient(code, "Second", title.Code));
        // Polls until the update's new given name shows on the row.
        var updated = await PatientAsync(code, p => (string)p["GivenName"] == "Second");

        Assert.Equal(code.ToString(), created["Code"]);
        Assert.Equal("First", created["GivenName"]);
        // The event sent a null mobileNumber, yet the stored phone number is expected to be this
        // fixed value.
        Assert.Equal("01000000000", created["PhoneNumber"]);
        // The title reference stores the id of the title found through the event's titleId code.
        Assert.Equal(Guid.Parse(title.Id), created["Title_TitleId"]);
        Assert.Equal("GlabTitle", created["Title_TitleName"]);
        // The same Id shows that the update changed the existing row and added none, and
        // PatientAsync would also fail on a second row.
        Assert.Equal(created["Id"], updated["Id"]);
        Assert.Equal("Second", updated["GivenName"]);
        // The update sent no titleName, so the row is expected to take the stored title's name.
        Assert.Equal(title.Name, updated["Title_TitleName"]);
    }

    [Fact]
    public async Task GLABs_update_keeps_the_patients_email()
    {
        var (code, title) = (NewId(), await TitleAsync());
        // The patient is made over HTTP with lisPatientId set to the code and an email, so the
        // later update event finds it by that id.
        await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync("/api/app/patient/patient", new
        {
            lisPatientId = code, code = code.ToString(), givenName = "First", dateOfBirth = new DateTime(1990, 5, 6), userName = "p" + code, email = $"p{code}@x.com",
        }));

        await EventQueue.PublishAsync(Events + "GlabPatientUpdatedEto", Patient(code, "Second", title.Code));

        // The update event carries no email field, and the email set over HTTP must still be on
        // the row.
        Assert.Equal($"p{code}@x.com", (await PatientAsync(code, p => (string)p["GivenName"] == "Second"))["Email"]);
    }

    [Fact]
    public async Task A_title_renamed_or_deleted_over_HTTP_is_renamed_or_cleared_on_its_patients()
    {
        var (code, title) = await CreatedPatientAsync();

        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"/api/app/title/{title.Id}", new { name = "Renamed" + title.Name }));
        // The condition is always true, so the first read must already show the renamed title.
        var renamed = await PatientAsync(code, _ => true);
        // The delete response is not checked. The row is read again right after the delete.
        await Client.DeleteAsync($"/api/app/title/{title.Id}");
        var cleared = await PatientAsync(code, _ => true);

        Assert.Equal("Renamed" + title.Name, renamed["Title_TitleName"]);
        // A NULL column is read back as DBNull.Value, so the deleted title leaves the patient with
        // no title id.
        Assert.Equal(DBNull.Value, cleared["Title_TitleId"]);
    }
}
