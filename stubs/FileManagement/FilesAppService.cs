// Stand-in for the file management service (gardenor.lims.filemanagement.Files), another service
// of the product that no registry serves. Uploaded bytes are written under the folder that
// "FileManagement:Folder" in appsettings.json names, and each file record is kept beside them as
// <id>.json.
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Volo.Abp.Content;
using Volo.Abp.DependencyInjection;

namespace gardenor.lims.filemanagement.Files
{
    public class FileUploadDto
    {
        public string FileName { get; set; }

        public string OriginalName { get; set; }

        public string ContentType { get; set; }
    }

    public class CreateUpdateFilesDto
    {
        public string FilePath { get; set; }

        public string OriginalName { get; set; }

        public string ContentType { get; set; }
    }

    public class FilesDto : CreateUpdateFilesDto
    {
        public Guid Id { get; set; }
    }

    public interface IFilesAppService
    {
        Task<FileUploadDto> Upload(IRemoteStreamContent file);

        Task<FilesDto> CreateAsync(CreateUpdateFilesDto input);

        Task DeleteAsync(Guid id);
    }

    public class FilesAppService : IFilesAppService, ITransientDependency
    {
        private readonly string Folder;

        public FilesAppService(IConfiguration configuration)
        {
            Folder = Path.GetFullPath(configuration["FileManagement:Folder"] ?? "files");
            Directory.CreateDirectory(Folder);
        }

        public async Task<FileUploadDto> Upload(IRemoteStreamContent file)
        {
            var fileName = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName);
            await using (var target = File.Create(Path.Combine(Folder, fileName)))
            await using (var source = file.GetStream())
            {
                await source.CopyToAsync(target);
            }

            return new FileUploadDto { FileName = fileName, OriginalName = file.FileName, ContentType = file.ContentType };
        }

        public async Task<FilesDto> CreateAsync(CreateUpdateFilesDto input)
        {
            var record = new FilesDto
            {
                Id = Guid.NewGuid(),
                FilePath = input.FilePath,
                OriginalName = input.OriginalName,
                ContentType = input.ContentType,
            };
            await File.WriteAllTextAsync(RecordPath(record.Id), JsonSerializer.Serialize(record));
            return record;
        }

        // Removes the record and its bytes; an unknown id is ignored.
        public async Task DeleteAsync(Guid id)
        {
            var recordPath = RecordPath(id);
            if (!File.Exists(recordPath))
            {
                return;
            }

            var record = JsonSerializer.Deserialize<FilesDto>(await File.ReadAllTextAsync(recordPath))!;
            File.Delete(Path.Combine(Folder, Path.GetFileName(record.FilePath)));
            File.Delete(recordPath);
        }

        private string RecordPath(Guid id) => Path.Combine(Folder, id + ".json");
    }
}
