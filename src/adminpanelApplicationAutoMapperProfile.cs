/*
 * AutoMapper profile mapping announcement DTOs to and from the entity, and announcements to
 * select-two options.
 */
using System;
using AutoMapper;
using gardenor.lims.adminpanel.Announcement;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using Volo.Abp.AutoMapper;

namespace gardenor.lims.adminpanel;

public class adminpanelApplicationAutoMapperProfile : Profile
{
    public adminpanelApplicationAutoMapperProfile()
    {
        CreateMap<CreateAnnouncementDto, AnnouncementEntity>();
        CreateMap<AnnouncementEntity, AnnouncementDto>();
        // ReverseMap lets update DTOs map back onto entities.
        CreateMap<AnnouncementEntity, UpdateAnnouncementDto>().ReverseMap();
        // Select-two options show the announcement Title as their Text.
        CreateMap<AnnouncementEntity, SelectTwoDto<Guid>>()
            .ForMember(dest => dest.Text, src => src.MapFrom(z => z.Title));
    }
}
