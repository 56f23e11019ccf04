/*
 * Runs the announcement endpoints end to end through the shared AdminpanelApp client. It covers
 * create and update from multipart forms with an optional image, reads by id, filtered pages,
 * auto-complete, delete, validation messages and the event published on create. These endpoints
 * return the DTO itself rather than a ResultDto, so bodies are read with AdminpanelApp.ReadAsync
 * and status codes are asserted directly. StoredFiles checks the saved image bytes, and EventQueue
 * reads messages from the event bus. Titles and image bytes come from fresh Guids, so tests that
 * share one database do not see each other's rows.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

[Collection(AppCollection.Name)]
public class AnnouncementTests
{
    private const string Url = "/api/app/announcement";
    private readonly HttpClient Client;

    public AnnouncementTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    /// <summary>
    /// Builds the form for both create and update. With no image the form starts empty; otherwise
    /// StoredFiles.Image starts it with the bytes under the field name "Image". Description and
    /// Content are derived from the title, so a test can predict them. Id is added only for
    /// updates.
    /// </summary>
    private static MultipartFormDataContent Form(byte[]? image, string title, string? id = null)
    {
        var form = image == null ? new MultipartFormDataContent() : StoredFiles.Image("Image", image);
        form.Add(new StringContent(title), "Title");
        form.Add(new StringContent("Description of " + title), "Description");
        form.Add(new StringContent("Content of " + title), "Content");
        form.Add(new StringContent("true"), "Active");
        if (id != null)
        {
            form.Add(new StringContent(id), "Id");
        }

        return form;
    }

    private async Task<JsonElement> CreateAsync(string? title = null, byte[]? image = null)
    {
        // By default the image is the 16 bytes of a new Guid, unique content that the stored-file
        // check can match, and the title is unique as well.
        var response = await Client.PostAsync($"{Url}/announcement-with-image",
            Form(image ?? Guid.NewGuid().ToByteArray(), title ?? "News " + Guid.NewGuid().ToString("N")));
        // Checking OK here means every test that builds on CreateAsync starts from an announcement
        // that was really saved.
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await AdminpanelApp.ReadAsync(response);
    }

    [Fact]
    public async Task Create_with_an_image_stores_the_file_and_get_returns_the_announcement()
    {
        var image = Guid.NewGuid().ToByteArray();
        var created = await CreateAsync(image: image);
        var id = created.GetProperty("id").GetString();

        var value = await AdminpanelApp.ReadAsync(await Client.GetAsync($"{Url}/{id}"));

        Assert.Equal(created.GetProperty("title").GetString(), value.GetProperty("title").GetString());
        // "Content of " plus the title is what Form sent, so this proves that content is stored
        // and returned.
        Assert.Equal("Content of " + value.GetProperty("title").GetString(), value.GetProperty("content").GetString());
        Assert.True(value.GetProperty("active").GetBoolean());
        StoredFiles.AssertStored(value.GetProperty("imagePath").GetString()!, image);
    }

    [Fact]
    public async Task Get_list_filters_by_ids_and_active()
    {
        var first = (await CreateAsync()).GetProperty("id").GetString();
        var second = (await CreateAsync()).GetProperty("id").GetString();

        // AnnouncementIds takes a comma-separated list. With a page size of 1, totalCount is 2
        // while items holds one entry, which shows that the count is taken before paging.
        var page = await AdminpanelApp.ReadAsync(await Client.GetAsync($"{Url}?Active=true&AnnouncementIds={first},{second}&MaxResultCount=1"));
        // Both announcements were created with Active true, so adding Active=false to the id
        // filter must leave nothing.
        var inactive = await AdminpanelApp.ReadAsync(await Client.GetAsync($"{Url}?Active=false&AnnouncementIds={first}"));

        Assert.Equal(2, page.GetProperty("totalCount").GetInt64());
        Assert.Single(page.GetProperty("items").EnumerateArray());
        Assert.Equal(0, inactive.GetProperty("totalCount").GetInt64());
    }

    [Fact]
    public async Task Update_with_an_image_changes_the_announcement_and_its_image()
    {
        var id = (await CreateAsync()).GetProperty("id").GetString()!;
        var image = Guid.NewGuid().ToByteArray();
        var title = "Updated " + Guid.NewGuid().ToString("N");

        var update = await Client.PutAsync($"{Url}/announcement-with-image", Form(image, title, id));
        // Reads the update DTO through its own route, which must return the same id and the new
        // title.
        var value = await AdminpanelApp.ReadAsync(await Client.GetAsync($"{Url}/{id}/update-announcement-dto"));

        Assert.Equal(HttpStatusCode.OK, update.StatusCode);
        Assert.Equal(id, value.GetProperty("id").GetString());
        Assert.Equal(title, value.GetProperty("title").GetString());
        StoredFiles.AssertStored(value.GetProperty("imagePath").GetString()!, image);
    }

    [Fact]
    public async Task Create_and_update_without_an_image_have_no_image_or_keep_the_old_one()
    {
        var old = await CreateAsync();
        var form = Form(null, "Updated " + Guid.NewGuid().ToString("N"), old.GetProperty("id").GetString());
        // The old stored path is sent back as ImagePath. An update with no image file then keeps
        // that path instead of clearing it.
        form.Add(new StringContent(old.GetProperty("imagePath").GetString()!), "ImagePath");

        var created = await Client.PostAsync($"{Url}/announcement-with-image", Form(null, "News " + Guid.NewGuid().ToString("N")));
        var updated = await Client.PutAsync($"{Url}/announcement-with-image", form);

        Assert.Equal((HttpStatusCode.OK, HttpStatusCode.OK), (created.StatusCode, updated.StatusCode));
        // A create with no image file gives a JSON null imagePath, not an empty string.
        Assert.Equal(JsonValueKind.Null, (await AdminpanelApp.ReadAsync(created)).GetProperty("imagePath").ValueKind);
        Assert.Equal(old.GetProperty("imagePath").GetString(), (await AdminpanelApp.ReadAsync(updated)).GetProperty("imagePath").GetString());
    }

    [Fact]
    public async Task Update_changes_the_announcement_named_by_the_path()
    {
        var id = (await CreateAsync()).GetProperty("id").GetString();
        var title = "Updated " + Guid.NewGuid().ToString("N");

        // The JSON body carries no id and no content, so the route id alone picks the announcement
        // to change.
        var update = await Client.PutAsJsonAsync($"{Url}/{id}", new { title, description = "d", active = true });
        var value = await AdminpanelApp.ReadAsync(await Client.GetAsync($"{Url}/{id}"));

        Assert.Equal(HttpStatusCode.OK, update.StatusCode);
        Assert.Equal(title, value.GetProperty("title").GetString());
    }

    [Fact]
    public async Task Delete_removes_the_announcement()
    {
        var id = (await CreateAsync()).GetProperty("id").GetString();

        var deleted = await Client.DeleteAsync($"{Url}/{id}");
        var get = await Client.GetAsync($"{Url}/{id}");

        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, get.StatusCode);
    }

    [Fact]
    public async Task Auto_complete_finds_the_announcement_by_part_of_its_title()
    {
        var term = Guid.NewGuid().ToString("N");
        var created = await CreateAsync("Lab closed " + term + " today");

        // The term is upper-cased and sits in the middle of the title, so the match ignores case
        // and finds the term anywhere in the title. totalCount is 1 because the term is a fresh
        // Guid.
        var value = await AdminpanelApp.ReadAsync(await Client.GetAsync($"{Url}/announcement-list-for-auto-complete?term={term.ToUpper()}"));

        Assert.Equal(1, value.GetProperty("totalCount").GetInt32());
        var option = Assert.Single(value.GetProperty("results").EnumerateArray());
        Assert.Equal(created.GetProperty("id").GetString(), option.GetProperty("id").GetString());
        Assert.Equal("Lab closed " + term + " today", option.GetProperty("text").GetString());
    }

    [Fact]
    public async Task A_second_announcement_with_the_same_title_is_refused()
    {
        var title = "News " + Guid.NewGuid().ToString("N");
        await CreateAsync(title);

        // Spaces are added around the title and its case is changed. The 400 shows that the
        // duplicate check trims the title and ignores case before it compares titles.
        var second = await Client.PostAsync($"{Url}/announcement-with-image", Form(Guid.NewGuid().ToByteArray(), " " + title.ToUpper() + " "));

        Assert.Equal(HttpStatusCode.BadRequest, second.StatusCode);
        var error = (await AdminpanelApp.ReadAsync(second)).GetProperty("error");
        Assert.Equal("Announcement with Title already exists.", error.GetProperty("validationErrors")[0].GetProperty("message").GetString());
    }

    [Fact]
    public async Task An_announcement_without_a_title_is_refused_with_the_validator_message()
    {
        // The form has no Title field at all, so the refusal carries the validator's message for a
        // missing title.
        var form = new MultipartFormDataContent { { new StringContent("Description"), "Description" }, { new StringContent("true"), "Active" } };

        var response = await Client.PostAsync($"{Url}/announcement-with-image", form);

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        var error = (await AdminpanelApp.ReadAsync(response)).GetProperty("error");
        Assert.Equal("Title is required for Announcement.", error.GetProperty("validationErrors")[0].GetProperty("message").GetString());
    }

    [Fact]
    public async Task Create_publishes_the_create_announcement_event()
    {
        // The queue is bound before the create, so the event published while the announcement is
        // created is not missed. Disposing the queue at the end of the test releases it.
        await using var queue = await EventQueue.BindAsync("gardenor.lims.adminpanel.EventArgs.Announcement.CreateAnnouncementEto");

        var created = await CreateAsync();

        // NextAsync waits for the event with this id and skips events for other announcements.
        var eto = await queue.NextAsync(e => e.GetProperty("id").GetString() == created.GetProperty("id").GetString());
        Assert.Equal(created.GetProperty("id").GetString(), eto.GetProperty("id").GetString());
        Assert.Equal(created.GetProperty("title").GetString(), eto.GetProperty("title").GetString());
        // The event carries an absolute download URL whose base is fixed at localhost:5080, not
        // the free port the test started the program on, followed by the stored image path.
        Assert.Equal("http://localhost:5080/api/app/files/download/" + created.GetProperty("imagePath").GetString(),
            eto.GetProperty("imagePath").GetString());
    }
}
