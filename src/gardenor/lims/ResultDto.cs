using FluentResults;

namespace gardenor.lims;

/// <summary>
/// An error as app services return it: the message with the metadata and nested causes of the
/// FluentResults error it came from.
/// </summary>
public class ErrorDto : IError
{
    public string Message { get; set; }

    public Dictionary<string, object> Metadata { get; set; } = new();

    public List<IError> Reasons { get; set; } = new();

    public ErrorDto()
    {
    }

    public ErrorDto(IError error)
    {
        Message = error.Message;
        Metadata = error.Metadata;
        Reasons = error.Reasons;
    }
}

/// <summary>
/// The outcome of an app service call as data: failures are returned, not thrown.
/// </summary>
public class ResultDto
{
    public List<ErrorDto> Errors { get; set; } = new();

    public bool IsFailed => Errors.Count > 0;

    public bool IsSuccess => !IsFailed;

    public static ResultDto<T> Ok<T>(T value) => new() { Value = value };

    public static ResultDto<T> Fail<T>(string message) => new() { Errors = { new ErrorDto(new Error(message)) } };

    public static ResultDto<T> Fail<T>(IEnumerable<IError> errors) => new() { Errors = errors.Select(e => new ErrorDto(e)).ToList() };

    public override string ToString() =>
        IsSuccess ? "Success" : "Failed: " + string.Join("; ", Errors.Select(e => e.Message));
}

public class ResultDto<T> : ResultDto
{
    // Default, not an exception, when the result failed.
    public T Value { get; set; }

    public T ValueOrDefault => Value;
}

public static class ResultDtoExtensions
{
    public static ResultDto ToResultDto(this Result result) =>
        new() { Errors = result.Errors.Select(e => new ErrorDto(e)).ToList() };

    public static ResultDto<T> ToResultDto<T>(this Result<T> result) =>
        new() { Errors = result.Errors.Select(e => new ErrorDto(e)).ToList(), Value = result.ValueOrDefault };

    // Carries the errors over to a result of another type; the value stays default.
    public static ResultDto<TOut> ToResultDto<TOut>(this ResultBase result) =>
        new() { Errors = result.Errors.Select(e => new ErrorDto(e)).ToList() };

    public static ResultDto<PagedResultDto<T>> ToResultDto<T>(this PagedResultDto<T> value) => ResultDto.Ok(value);
}
