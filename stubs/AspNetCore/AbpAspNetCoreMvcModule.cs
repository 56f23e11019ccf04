// Stand-in for ABP's conventional HTTP API controllers (Volo.Abp.AspNetCore.Mvc, not served by
// NuGet). Every application service is served at /api/app/<name>/..., each call validated and run
// in a unit of work, with ABP-style error responses. No sign-in service exists here: callers are
// anonymous and [Authorize] policies are not evaluated.
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Text.Json;
using FluentValidation;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Volo.Abp.Application;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Modularity;
using Volo.Abp.Uow;
using ValidationException = FluentValidation.ValidationException;

namespace Volo.Abp.AspNetCore.Mvc
{
    [DependsOn(typeof(AbpDddApplicationModule))]
    public class AbpAspNetCoreMvcModule : AbpModule
    {
        public override void PostConfigureServices(ServiceConfigurationContext context)
        {
            var serviceTypes = context.Services
                .Select(d => d.ServiceType)
                .Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && typeof(IApplicationService).IsAssignableFrom(t))
                .Distinct()
                .ToList();
            Configure<AbpConventionalControllerOptions>(options => options.ApplicationServiceTypes.AddRange(serviceTypes));
        }
    }

    public class AbpConventionalControllerOptions
    {
        public List<Type> ApplicationServiceTypes { get; } = new();
    }

    public static class AbpConventionalEndpoints
    {
        public static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

        /// <summary>
        /// Unlike ABP's conventions, there is no Post, Patch or GetAll prefix here, so a method
        /// starting Patch is served as POST with its whole name as the action, and GetAll keeps All
        /// in its action.
        /// </summary>
        private static readonly (string Prefix, string Verb)[] Verbs =
        {
            ("Get", "GET"), ("Create", "POST"), ("Add", "POST"), ("Insert", "POST"),
            ("Update", "PUT"), ("Put", "PUT"), ("Delete", "DELETE"), ("Remove", "DELETE"),
        };

        public static void MapAbpApplicationServices(this IEndpointRouteBuilder endpoints)
        {
            var options = endpoints.ServiceProvider.GetRequiredService<IOptions<AbpConventionalControllerOptions>>().Value;
            var routes = new HashSet<string>();
            foreach (var serviceType in options.ApplicationServiceTypes)
            {
                var name = serviceType.Name.RemovePostFix("AppService").ToKebabCase();
                var methods = serviceType.GetInterfaces()
                    .Where(i => i != typeof(IApplicationService) && typeof(IApplicationService).IsAssignableFrom(i))
                    .SelectMany(i => i.GetMethods());
                foreach (var method in methods)
                {
                    var (verb, action) = GetVerbAndAction(method.Name);
                    var id = method.GetParameters().FirstOrDefault(p => p.Name == "id");
                    var route = "/api/app/" + name
                                + (id != null ? "/{id" + RouteConstraint(id.ParameterType) + "}" : "")
                                + (action.Length > 0 ? "/" + action : "");
                    if (routes.Add(verb + " " + route))
                    {
                        endpoints.MapMethods(route, new[] { verb }, context => InvokeAsync(context, serviceType, method, verb));
                    }
                }
            }
        }

        public static (string Verb, string Action) GetVerbAndAction(string methodName)
        {
            var action = methodName.RemovePostFix("Async");
            var verb = "POST";
            var match = Verbs.FirstOrDefault(v => action.StartsWith(v.Prefix));
            if (match.Prefix != null)
            {
                verb = match.Verb;
                action = action.Substring(match.Prefix.Length);
                if (match.Prefix == "Get" && action.StartsWith("List"))
                {
                    action = action.Substring("List".Length);
                }
            }

            return (verb, action.Length > 0 ? action.ToKebabCase() : action);
        }

        private static string RouteConstraint(Type type) =>
            type == typeof(Guid) ? ":guid" : type == typeof(long) ? ":long" : type == typeof(int) ? ":int" : "";

        private static async Task InvokeAsync(HttpContext context, Type serviceType, MethodInfo method, string verb)
        {
            var provider = context.RequestServices;
            try
            {
                var arguments = new List<object?>();
                foreach (var parameter in method.GetParameters())
                {
                    arguments.Add(await BindAsync(context, parameter, verb));
                }

                var errors = Validate(provider, arguments);
                if (errors.Count > 0)
                {
                    await WriteValidationErrorAsync(context, errors);
                    return;
                }

                object? result;
                // Every call runs in a new transactional unit of work here, GET included, whereas
                // ABP by default makes a GET request's unit of work non-transactional.
                using (var unitOfWork = provider.GetRequiredService<IUnitOfWorkManager>().Begin(requiresNew: true, isTransactional: true))
                {
                    var service = provider.GetRequiredService(serviceType);
                    result = await UnwrapAsync(method.Invoke(service, arguments.ToArray()));
                    await unitOfWork.CompleteAsync(context.RequestAborted);
                }

                await WriteResultAsync(context, method, result);
            }
            catch (Exception exception)
            {
                await WriteErrorAsync(context, exception is TargetInvocationException { InnerException: not null } ? exception.InnerException! : exception);
            }
        }

        private static async Task<object?> UnwrapAsync(object? returned)
        {
            if (returned is not Task task)
            {
                return returned;
            }

            await task;
            var resultProperty = task.GetType().GetProperty("Result");
            return resultProperty == null || resultProperty.PropertyType.Name == "VoidTaskResult" ? null : resultProperty.GetValue(task);
        }

        private static async Task<object?> BindAsync(HttpContext context, ParameterInfo parameter, string verb)
        {
            var type = parameter.ParameterType;
            if (type == typeof(CancellationToken))
            {
                return context.RequestAborted;
            }

            if (parameter.Name == "id" && context.Request.RouteValues.TryGetValue("id", out var routeValue))
            {
                return Convert(type, new[] { routeValue?.ToString() });
            }

            if (typeof(IRemoteStreamContent).IsAssignableFrom(type))
            {
                // A request that is not a form binds no file.
                var form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync(context.RequestAborted) : null;
                var file = form?.Files.GetFile(parameter.Name!) ?? form?.Files.FirstOrDefault();
                return file == null ? null : new RemoteStreamContent(file.OpenReadStream(), file.FileName, file.ContentType, file.Length);
            }

            if (IsSimple(type) || IsSimpleCollection(type))
            {
                var values = context.Request.Query[parameter.Name!];
                if (values.Count == 0 && context.Request.HasFormContentType)
                {
                    values = (await context.Request.ReadFormAsync(context.RequestAborted))[parameter.Name!];
                }

                return values.Count > 0 ? Convert(type, values.ToArray()) : parameter.HasDefaultValue ? parameter.DefaultValue : Default(type);
            }

            if (context.Request.HasFormContentType)
            {
                var form = await context.Request.ReadFormAsync(context.RequestAborted);
                return FromValues(type, form.Keys, key => form[key].ToArray(), form.Files);
            }

            if (verb is "GET" or "DELETE")
            {
                return FromValues(type, context.Request.Query.Keys, key => context.Request.Query[key].ToArray(), null);
            }

            if (context.Request.ContentLength == 0)
            {
                return null;
            }

            return await JsonSerializer.DeserializeAsync(context.Request.Body, type, JsonOptions, context.RequestAborted);
        }

        // A complex parameter from query or form values by property name; files fill IRemoteStreamContent properties.
        private static object? FromValues(Type type, ICollection<string> keys, Func<string, string?[]> values, IFormFileCollection? files)
        {
            var instance = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties().Where(p => p.CanWrite && p.GetSetMethod() != null))
            {
                var file = files?.FirstOrDefault(f => string.Equals(f.Name, property.Name, StringComparison.OrdinalIgnoreCase));
                if (file != null && typeof(IRemoteStreamContent).IsAssignableFrom(property.PropertyType))
                {
                    property.SetValue(instance, new RemoteStreamContent(file.OpenReadStream(), file.FileName, file.ContentType, file.Length));
                    continue;
                }

                var key = keys.FirstOrDefault(k => string.Equals(k, property.Name, StringComparison.OrdinalIgnoreCase));
                // Only simple and simple-collection properties are bound here, so nested objects
                // stay as the constructor left them, whereas MVC model binding fills them from
                // dotted keys such as Filter.Name.
                if (key != null && (IsSimple(property.PropertyType) || IsSimpleCollection(property.PropertyType)))
                {
                    property.SetValue(instance, Convert(property.PropertyType, values(key)));
                }
            }

            return instance;
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Guid) || type == typeof(decimal)
                   || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(DateOnly);
        }

        private static Type? ElementType(Type type) =>
            type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericArguments().Length == 1
                && type.IsAssignableFrom(typeof(List<>).MakeGenericType(type.GetGenericArguments()[0])) ? type.GetGenericArguments()[0] : null;

        private static bool IsSimpleCollection(Type type) => type != typeof(string) && ElementType(type) is { } element && IsSimple(element);

        private static object? Default(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;

        private static object? Convert(Type type, string?[] values)
        {
            if (IsSimpleCollection(type))
            {
                var elementType = ElementType(type)!;
                var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType))!;
                // Each value is split on commas here, so ids=1,2 and ids=1&ids=2 both give two
                // elements, whereas MVC binding collects only repeated keys and keeps 1,2 as one
                // value.
                foreach (var value in values.SelectMany(v => (v ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)))
                {
                    list.Add(Convert(elementType, new[] { value }));
                }

                if (!type.IsArray)
                {
                    return list;
                }

                var array = Array.CreateInstance(elementType, list.Count);
                list.CopyTo(array, 0);
                return array;
            }

            var text = values.FirstOrDefault();
            if (string.IsNullOrEmpty(text) && type != typeof(string))
            {
                return Default(type);
            }

            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text!);
        }

        private static List<(string Message, string[] Members)> Validate(IServiceProvider provider, List<object?> arguments)
        {
            var errors = new List<(string Message, string[] Members)>();
            foreach (var argument in arguments.Where(a => a != null && !IsSimple(a.GetType()) && a is not CancellationToken && a is not IRemoteStreamContent))
            {
                var validatorType = typeof(IValidator<>).MakeGenericType(argument!.GetType());
                foreach (IValidator validator in provider.GetServices(validatorType))
                {
                    var result = validator.Validate(new ValidationContext<object>(argument));
                    errors.AddRange(result.Errors.Select(e => (e.ErrorMessage, new[] { e.PropertyName })));
                }

                var annotations = new List<ValidationResult>();
                Validator.TryValidateObject(argument, new System.ComponentModel.DataAnnotations.ValidationContext(argument), annotations, true);
                errors.AddRange(annotations.Select(e => (e.ErrorMessage ?? "", e.MemberNames.ToArray())));
            }

            return errors;
        }

        private static Task WriteValidationErrorAsync(HttpContext context, List<(string Message, string[] Members)> errors)
        {
            context.Response.StatusCode = StatusCodes.Status400BadRequest;
            return context.Response.WriteAsJsonAsync(new
            {
                error = new
                {
                    code = (string?)null,
                    message = "Your request is not valid!",
                    details = "The following errors were detected during validation.\n" + string.Concat(errors.Select(e => " - " + e.Message + "\n")),
                    validationErrors = errors.Select(e => new { message = e.Message, members = e.Members }),
                }
            }, JsonOptions);
        }

        private static async Task WriteResultAsync(HttpContext context, MethodInfo method, object? result)
        {
            if (result is IRemoteStreamContent content)
            {
                context.Response.ContentType = content.ContentType ?? "application/octet-stream";
                if (content.FileName != null)
                {
                    context.Response.Headers.ContentDisposition = $"attachment; filename=\"{content.FileName}\"";
                }

                await using var stream = content.GetStream();
                await stream.CopyToAsync(context.Response.Body, context.RequestAborted);
                return;
            }

            if (method.ReturnType == typeof(Task) || method.ReturnType == typeof(void))
            {
                context.Response.StatusCode = StatusCodes.Status204NoContent;
                return;
            }

            await context.Response.WriteAsJsonAsync(result, result?.GetType() ?? typeof(object), JsonOptions);
        }

        private static Task WriteErrorAsync(HttpContext context, Exception exception)
        {
            var logger = context.RequestServices.GetRequiredService<ILoggerFactory>().CreateLogger(typeof(AbpConventionalEndpoints));
            logger.LogError(exception, "{Method} {Path} failed", context.Request.Method, context.Request.Path);
            // Fewer cases are mapped than in ABP: authorization, concurrency and not-implemented
            // exceptions all give 500 here, where ABP gives 401 or 403, 409 and 501.
            context.Response.StatusCode = exception switch
            {
                EntityNotFoundException => StatusCodes.Status404NotFound,
                BusinessException => StatusCodes.Status403Forbidden,
                ValidationException or JsonException or FormatException or NotSupportedException => StatusCodes.Status400BadRequest,
                _ => StatusCodes.Status500InternalServerError,
            };
            var code = (exception as BusinessException)?.Code;
            // Every exception's own message reaches the client here, whereas ABP sends a generic
            // internal-error message for exceptions that are not user-friendly unless configured
            // to send details.
            var message = exception is BusinessException && string.IsNullOrEmpty(exception.Message) ? code : exception.Message;
            return context.Response.WriteAsJsonAsync(new
            {
                error = new { code, message, details = (exception as BusinessException)?.Details }
            }, JsonOptions);
        }
    }
}

namespace Microsoft.AspNetCore.Builder
{
    using Volo.Abp;
    using Volo.Abp.AspNetCore.Mvc;

    public static class AbpApplicationBuilderExtensions
    {
        // Initializes the ABP application on the host's service provider and serves its application services.
        public static async Task InitializeApplicationAsync(this WebApplication app)
        {
            var application = app.Services.GetRequiredService<IAbpApplicationWithExternalServiceProvider>();
            app.Lifetime.ApplicationStopping.Register(() => application.Shutdown());
            await application.InitializeAsync(app.Services);
            app.MapAbpApplicationServices();
        }
    }
}
