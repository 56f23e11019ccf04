using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// The file management stand-in's folder (FileManagement:Folder of the program's appsettings.json),
/// where it keeps each record as &lt;id&gt;.json beside the uploaded bytes.
/// </summary>
public static class StoredFiles
{
    private static readonly string Folder = Path.GetFullPath(JsonDocument.Parse(File.ReadAllText("appsettings.json"))
        .RootElement.GetProperty("FileManagement").GetProperty("Folder").GetString()!);

    public static MultipartFormDataContent Image(string field, byte[] bytes, string fileName = "image.png")
    {
        var file = new ByteArrayContent(bytes);
        file.Headers.ContentType = new("image/png");
        return new MultipartFormDataContent { { file, field, fileName } };
    }

    public static void AssertStored(string recordId, byte[] bytes)
    {
        var record = JsonDocument.Parse(File.ReadAllText(Path.Combine(Folder, recordId + ".json"))).RootElement;
        Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(Folder, record.GetProperty("FilePath").GetString()!)));
    }
}
