/*
 * Round-trips each settings group through its HTTP endpoint: a put followed by a get must return
 * what was written. Simple string groups share one theory that fills every listed field with a
 * fresh unique value. Registration settings check typed fields and the defaults of fields left
 * out. The admin-panel and patient-portal image uploads are checked by following the returned URL
 * to the stored file through StoredFiles.
 */
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

[Collection(AppCollection.Name)]
public class SettingsTests
{
    /// <summary>
    /// Returned image paths start with this download address, and the rest of each path is the file
    /// record id that StoredFiles looks up.
    /// </summary>
    private const string ImageUrl = "http://localhost:5080/api/app/files/download/";
    private readonly HttpClient Client;

    public SettingsTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    [Theory]
    [InlineData("common-settings", "glabUserName")]
    [InlineData("pathology-settings", "previewReportUrl", "previewReportTemplate")]
    [InlineData("requests-settings", "resultReviewUrl", "reportingServiceDomain")]
    [InlineData("autovalidation-settings", "enabled")]
    [InlineData("booking-settings", "selectPricePlan", "mobileNumberRegex")]
    [InlineData("patientportal-settings", "defaultLanguage", "publishResult", "sessionTimeout", "publishResultDelay")]
    public async Task A_settings_group_reads_back_its_update(string service, params string[] fields)
    {
        // Each field gets its own name plus a GUID, such as glabUserName followed by 32 hex
        // digits, so a value left over from an earlier run cannot be mistaken for this update.
        var values = fields.ToDictionary(f => f, f => f + Guid.NewGuid().ToString("N"));

        // The dictionary is serialized as a JSON object keyed by field name, so the names in
        // InlineData must match the API's property names exactly.
        var update = await Client.PutAsJsonAsync($"/api/app/{service}", values);
        var read = await AdminpanelApp.ReadAsync(await Client.GetAsync($"/api/app/{service}"));

        Assert.Equal(HttpStatusCode.NoContent, update.StatusCode);
        foreach (var (field, value) in values)
        {
            Assert.Equal(value, read.GetProperty(field).GetString());
        }
    }

    [Fact]
    public async Task Registration_settings_read_back_their_update()
    {
        var insuranceProvider = Guid.NewGuid();
        var paidAmount = Guid.NewGuid().ToString("N");

        // Only some fields are sent. autoGenerateInvoice and coveragePlanDefault are left out, and
        // they must read back as false and as an empty GUID.
        await Client.PutAsJsonAsync("/api/app/registration-settings", new
        {
            paidAmountFieldDefault = paidAmount, autoGenerateReceipt = true, editPatientData = true,
            minimumPaidPercentage = 12.5m, insuranceProviderDefault = insuranceProvider, defaultPaymentMethod = 3,
        });
        var read = await AdminpanelApp.ReadAsync(await Client.GetAsync("/api/app/registration-settings"));

        Assert.Equal(paidAmount, read.GetProperty("paidAmountFieldDefault").GetString());
        Assert.True(read.GetProperty("autoGenerateReceipt").GetBoolean());
        Assert.False(read.GetProperty("autoGenerateInvoice").GetBoolean());
        Assert.True(read.GetProperty("editPatientData").GetBoolean());
        Assert.Equal(12.5m, read.GetProperty("minimumPaidPercentage").GetDecimal());
        Assert.Equal(insuranceProvider, read.GetProperty("insuranceProviderDefault").GetGuid());
        Assert.Equal(Guid.Empty, read.GetProperty("coveragePlanDefault").GetGuid());
        Assert.Equal(3, read.GetProperty("defaultPaymentMethod").GetInt32());
    }

    [Fact]
    public async Task Admin_panel_settings_upload_the_login_image_and_return_its_url()
    {
        // A GUID's 16 bytes serve as unique image content, so the stored file can be compared byte
        // for byte.
        var bytes = Guid.NewGuid().ToByteArray();
        var regex = "^07" + Guid.NewGuid().ToString("N");
        var form = StoredFiles.Image("image", bytes, "login.png");
        // The remaining settings are added as form fields in the same multipart body as the image.
        form.Add(new StringContent("false"), "resetImage");
        form.Add(new StringContent("admin,lab"), "rolesCommaSeparated");
        form.Add(new StringContent(regex), "mobileNumberRegex");

        var update = await Client.PutAsync("/api/app/adminpanel-settings/admin-panel-settings", form);
        var read = await AdminpanelApp.ReadAsync(await Client.GetAsync("/api/app/adminpanel-settings/admin-panel-settings"));

        Assert.Equal(HttpStatusCode.NoContent, update.StatusCode);
        Assert.Equal("admin,lab", read.GetProperty("allowedRolesToEditUserSignature").GetString());
        Assert.Equal(regex, read.GetProperty("mobileNumberRegex").GetString());
        var url = read.GetProperty("loginImagePath").GetString()!;
        Assert.StartsWith(ImageUrl, url);
        // Strips the download prefix to get the record id, then checks that the bytes on disk
        // equal the upload.
        StoredFiles.AssertStored(url[ImageUrl.Length..], bytes);
    }

    [Fact]
    public async Task Admin_panel_settings_update_that_is_no_form_binds_no_image()
    {
        // The values go in the query string with no body, and the login image path is then
        // expected to read back as an empty string.
        var update = await Client.PutAsync("/api/app/adminpanel-settings/admin-panel-settings?resetImage=true&rolesCommaSeparated=lab,nurse&mobileNumberRegex=^09", null);
        var read = await AdminpanelApp.ReadAsync(await Client.GetAsync("/api/app/adminpanel-settings/admin-panel-settings"));

        Assert.Equal(HttpStatusCode.NoContent, update.StatusCode);
        Assert.Equal("", read.GetProperty("loginImagePath").GetString());
    }

    [Fact]
    public async Task Patient_portal_banner_ad_is_uploaded_and_its_url_returned()
    {
        var bytes = Guid.NewGuid().ToByteArray();

        var add = await Client.PostAsync("/api/app/patientportal-settings/banner-ad", StoredFiles.Image("image", bytes, "banner.png"));
        var read = await AdminpanelApp.ReadAsync(await Client.GetAsync("/api/app/patientportal-settings/banner-ad"));

        Assert.Equal(HttpStatusCode.NoContent, add.StatusCode);
        var url = read.GetProperty("imagePath").GetString()!;
        Assert.StartsWith(ImageUrl, url);
        StoredFiles.AssertStored(url[ImageUrl.Length..], bytes);
    }
}
