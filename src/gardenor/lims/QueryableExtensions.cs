using System.Linq.Dynamic.Core;

namespace gardenor.lims;

public static class QueryableExtensions
{
    /// <summary>
    /// Orders by a dynamic sorting text such as "name desc"; null or blank leaves the order as it is.
    /// </summary>
    public static IQueryable<T> ApplySorting<T>(this IQueryable<T> query, string? sorting) =>
        string.IsNullOrWhiteSpace(sorting) ? query : DynamicQueryableExtensions.OrderBy(query, sorting);

    public static IQueryable<T> ApplyPaging<T>(this IQueryable<T> query, int skipCount, int maxResultCount) =>
        query.Skip(skipCount).Take(maxResultCount);
}
