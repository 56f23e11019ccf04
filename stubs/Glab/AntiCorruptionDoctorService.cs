// Stand-in for GLAB's anti-corruption doctor services (GARDENOR.LIS.AntiCorruption.Services
// .IAntiCorruptionDoctorService and .IDoctorMappingService), other services of the product that no
// registry serves: they keep GLAB's doctors and which GLAB doctor each adminpanel doctor is, in
// memory. A doctor's GLAB id is the number in its code ("RD31" is 31), else the next free one.
using System.Collections.Concurrent;
using FluentResults;
using GARDENOR.LIS.AntiCorruption.DTOs.AclDoctor;
using GARDENOR.LIS.AntiCorruption.DTOs.DoctorMapping;
using Volo.Abp.DependencyInjection;

namespace GARDENOR.LIS.AntiCorruption.DTOs.AclDoctor
{
    public class CreateExternalDoctorDto
    {
        public Guid ExternalDoctorId { get; set; }

        public string ExternalDoctorCode { get; set; }

        public string DoctorName { get; set; }

        public string? Specialty { get; set; }

        public string? PhoneNumber { get; set; }

        public string? Email { get; set; }

        public bool IsActive { get; set; }

        public string? password { get; set; }

        public string? Note { get; set; }
    }

    public class UpdateExternalDoctorDto : CreateExternalDoctorDto
    {
    }
}

namespace GARDENOR.LIS.AntiCorruption.DTOs.DoctorMapping
{
    public class DoctorMappingDto
    {
        public Guid ExternalDoctorId { get; set; }

        public string ExternalDoctorCode { get; set; }

        public int LisDoctorId { get; set; }
    }

    public class CreateDoctorMappingDto : DoctorMappingDto
    {
    }
}

namespace GARDENOR.LIS.AntiCorruption.Services
{
    public interface IDoctorMappingService
    {
        Task<Result<DoctorMappingDto>> GetByLisDoctorIdAsync(int lisDoctorId);

        Task<Result> CreateAsync(CreateDoctorMappingDto input);
    }

    public class DoctorMappingService : IDoctorMappingService, ISingletonDependency
    {
        private readonly ConcurrentDictionary<int, DoctorMappingDto> Mappings = new();

        public Task<Result<DoctorMappingDto>> GetByLisDoctorIdAsync(int lisDoctorId) =>
            Task.FromResult(Mappings.TryGetValue(lisDoctorId, out var mapping)
                ? Result.Ok(mapping)
                : Result.Fail<DoctorMappingDto>($"GLAB doctor {lisDoctorId} is not mapped."));

        // A GLAB doctor maps to one doctor.
        public Task<Result> CreateAsync(CreateDoctorMappingDto input)
        {
            var mapping = Mappings.GetOrAdd(input.LisDoctorId, input);
            return Task.FromResult(mapping.ExternalDoctorId == input.ExternalDoctorId
                ? Result.Ok()
                : Result.Fail($"GLAB doctor {input.LisDoctorId} is already mapped to doctor {mapping.ExternalDoctorId}."));
        }
    }

    public interface IAntiCorruptionDoctorService
    {
        Task<Result> CreateAsync(CreateExternalDoctorDto input);

        Task<Result> UpdateAsync(UpdateExternalDoctorDto input);
    }

    public class AntiCorruptionDoctorService : IAntiCorruptionDoctorService, ISingletonDependency
    {
        private readonly IDoctorMappingService DoctorMapping;
        private readonly ConcurrentDictionary<Guid, (int LisDoctorId, CreateExternalDoctorDto Doctor)> Doctors = new();

        // Ids for codes without a number go on from the clock (seconds since 2024), so a restarted stand-in
        // does not hand out again the ids it gave before.
        private int LastLisDoctorId = (int)(DateTime.UtcNow - new DateTime(2024, 1, 1)).TotalSeconds;

        public AntiCorruptionDoctorService(IDoctorMappingService doctorMapping)
        {
            DoctorMapping = doctorMapping;
        }

        // A doctor created again keeps its GLAB id.
        public async Task<Result> CreateAsync(CreateExternalDoctorDto input)
        {
            var code = input.ExternalDoctorCode ?? "";
            var doctor = Doctors.AddOrUpdate(input.ExternalDoctorId,
                _ => (int.TryParse(code.StartsWith("RD") ? code[2..] : code, out var id) ? id : Interlocked.Increment(ref LastLisDoctorId), input),
                (_, stored) => (stored.LisDoctorId, input));
            return await DoctorMapping.CreateAsync(new CreateDoctorMappingDto
            {
                ExternalDoctorId = input.ExternalDoctorId,
                ExternalDoctorCode = input.ExternalDoctorCode,
                LisDoctorId = doctor.LisDoctorId
            });
        }

        // A doctor not created here before is created.
        public Task<Result> UpdateAsync(UpdateExternalDoctorDto input) => CreateAsync(input);
    }
}
