// Stand-in for ABP's extra properties (Volo.Abp.Data in Volo.Abp.ObjectExtending, not served by
// NuGet): named values kept beside an entity's columns, stored as one JSON column.
using System.Text.Json;

namespace Volo.Abp.Data
{
    public interface IHasExtraProperties
    {
        Dictionary<string, object?> ExtraProperties { get; }
    }

    public static class HasExtraPropertiesExtensions
    {
        // Values read back from the database are JSON elements; any value not of the asked type is
        // converted through JSON.
        public static TProperty? GetProperty<TProperty>(this IHasExtraProperties source, string name, TProperty? defaultValue = default)
        {
            if (!source.ExtraProperties.TryGetValue(name, out var value) || value == null)
            {
                return defaultValue;
            }

            if (value is TProperty property)
            {
                return property;
            }

            var element = value as JsonElement? ?? JsonSerializer.SerializeToElement(value);
            return element.ValueKind == JsonValueKind.Null ? defaultValue : element.Deserialize<TProperty>();
        }

        public static void SetProperty(this IHasExtraProperties source, string name, object? value) =>
            source.ExtraProperties[name] = value;
    }
}
