// Stand-in for ABP's Volo.Abp.Ddd.Application.Contracts DTOs (not served by NuGet).
using System.ComponentModel.DataAnnotations;

namespace Volo.Abp.Application.Dtos
{
    public interface IEntityDto<TKey>
    {
        TKey Id { get; set; }
    }

    public abstract class EntityDto<TKey> : IEntityDto<TKey>
    {
        public TKey Id { get; set; }
    }

    public class ListResultDto<T>
    {
        private IReadOnlyList<T>? _items;

        public IReadOnlyList<T> Items
        {
            get => _items ??= new List<T>();
            set => _items = value;
        }

        public ListResultDto()
        {
        }

        public ListResultDto(IReadOnlyList<T> items)
        {
            Items = items;
        }
    }

    public class PagedResultDto<T> : ListResultDto<T>
    {
        public long TotalCount { get; set; }

        public PagedResultDto()
        {
        }

        public PagedResultDto(long totalCount, IReadOnlyList<T> items) : base(items)
        {
            TotalCount = totalCount;
        }
    }

    /// <summary>
    /// These DTOs implement none of ABP's request interfaces, such as ILimitedResultRequest,
    /// IPagedResultRequest or ISortedResultRequest, so code can test only for the classes.
    /// </summary>
    public class LimitedResultRequestDto : IValidatableObject
    {
        public static int DefaultMaxResultCount { get; set; } = 10;

        public static int MaxMaxResultCount { get; set; } = 1000;

        [Range(1, int.MaxValue)]
        public virtual int MaxResultCount { get; set; } = DefaultMaxResultCount;

        public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (MaxResultCount > MaxMaxResultCount)
            {
                yield return new ValidationResult(
                    $"{nameof(MaxResultCount)} can not be more than {MaxMaxResultCount}! It is set to {MaxResultCount}!",
                    new[] { nameof(MaxResultCount) });
            }
        }
    }

    public class PagedResultRequestDto : LimitedResultRequestDto
    {
        [Range(0, int.MaxValue)]
        public virtual int SkipCount { get; set; }
    }

    public class PagedAndSortedResultRequestDto : PagedResultRequestDto
    {
        public virtual string? Sorting { get; set; }
    }
}
