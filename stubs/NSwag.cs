// Stand-in for NSwag.AspNet.Owin and NSwag.Generation.WebApi, which can't be had here. It builds the
// OpenAPI document of an assembly's Web API controllers with NJsonSchema, passes each operation through
// the configured (real NSwag.Generation) operation processors, and serves it at /swagger/v1/swagger.json
// with a plain page at /swagger that links to it; there is no Swagger UI.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using Namotion.Reflection;
using Newtonsoft.Json;
using NJsonSchema;
using NJsonSchema.Generation;
using NJsonSchema.NewtonsoftJson.Generation;
using NSwag.Generation;
using NSwag.Generation.Processors.Contexts;
using NSwag.Generation.WebApi;
using Owin;

namespace NSwag.Generation.WebApi
{
	/// <summary>The settings Startup gives; the schema settings are NJsonSchema's Newtonsoft ones.</summary>
	public class WebApiOpenApiDocumentGeneratorSettings : OpenApiDocumentGeneratorSettings
	{
		public WebApiOpenApiDocumentGeneratorSettings()
		{
			SchemaSettings = new NewtonsoftJsonSchemaGeneratorSettings();
		}

		/// <summary>The route of actions that have no Route attribute.</summary>
		public string DefaultUrlTemplate { get; set; }
		public SchemaType SchemaType { get => SchemaSettings.SchemaType; set => SchemaSettings.SchemaType = value; }
		public ICollection<ISchemaProcessor> SchemaProcessors => SchemaSettings.SchemaProcessors;
		public bool FlattenInheritanceHierarchy { get => SchemaSettings.FlattenInheritanceHierarchy; set => SchemaSettings.FlattenInheritanceHierarchy = value; }
		public bool AllowReferencesWithProperties { get => SchemaSettings.AllowReferencesWithProperties; set => SchemaSettings.AllowReferencesWithProperties = value; }
		public JsonSerializerSettings SerializerSettings
		{
			get => ((NewtonsoftJsonSchemaGeneratorSettings)SchemaSettings).SerializerSettings;
			set => ((NewtonsoftJsonSchemaGeneratorSettings)SchemaSettings).SerializerSettings = value;
		}
	}
}

namespace NSwag.AspNet.Owin
{
	public class SwaggerUi3Settings<T> where T : new()
	{
		public T GeneratorSettings { get; } = new T();
	}

	public static class SwaggerExtensions
	{
		public static IAppBuilder UseSwaggerUi3(this IAppBuilder app, Assembly assembly, Action<SwaggerUi3Settings<WebApiOpenApiDocumentGeneratorSettings>> configure)
		{
			var settings = new SwaggerUi3Settings<WebApiOpenApiDocumentGeneratorSettings>();
			configure(settings);
			var document = new Lazy<string>(() => generate(assembly, settings.GeneratorSettings).ToJson());
			app.Use(context =>
			{
				string path = context.Request.Path.TrimEnd('/');
				if (path == "/swagger/v1/swagger.json")
				{
					context.Response.ContentType = "application/json";
					context.Response.Write(document.Value);
					return true;
				}
				if (path == "/swagger")
				{
					context.Response.ContentType = "text/html";
					context.Response.Write("<!DOCTYPE html><html><head><title>API documentation</title></head><body><a href=\"/swagger/v1/swagger.json\">OpenAPI document</a></body></html>");
					return true;
				}
				return false;
			});
			return app;
		}

		/// <summary>One operation for each public action with an HTTP method attribute; its [FromBody] parameter is left to the processors.</summary>
		private static OpenApiDocument generate(Assembly assembly, WebApiOpenApiDocumentGeneratorSettings settings)
		{
			var document = new OpenApiDocument { SchemaType = settings.SchemaType };
			document.Info.Title = settings.Title;
			document.Info.Version = settings.Version;
			var resolver = new OpenApiSchemaResolver(document, settings.SchemaSettings);
			var generator = new OpenApiDocumentGenerator(settings, resolver);
			var descriptions = new List<OpenApiOperationDescription>();
			foreach (Type controller in assembly.GetTypes().Where(type => typeof(ApiController).IsAssignableFrom(type) && !type.IsAbstract))
			{
				foreach (MethodInfo method in controller.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					IActionHttpMethodProvider verb = method.GetCustomAttributes().OfType<IActionHttpMethodProvider>().FirstOrDefault();
					if (verb == null)
					{
						continue;
					}
					// Unlike NSwag, which puts the controller's RoutePrefix in front of an
					// action's route, this stub uses the action's Route template alone.
					string template = method.GetCustomAttribute<RouteAttribute>()?.Template ?? settings.DefaultUrlTemplate.Replace("{controller}", controller.Name.Replace("Controller", ""));
					string path = "/" + Regex.Replace(template, @"\{(\w+)[^}]*\}", "{$1}");
					var operation = new OpenApiOperation();
					foreach (ParameterInfo parameter in method.GetParameters().Where(p => p.ParameterType != typeof(CancellationToken) && p.GetCustomAttribute<FromBodyAttribute>() == null))
					{
						// Route placeholders match parameters whatever their case, and take the parameter's spelling.
						string placeholder = "{" + parameter.Name + "}";
						bool inPath = path.IndexOf(placeholder, StringComparison.OrdinalIgnoreCase) >= 0;
						path = Regex.Replace(path, Regex.Escape(placeholder), placeholder, RegexOptions.IgnoreCase);
						OpenApiParameter openApiParameter = generator.CreatePrimitiveParameter(parameter.Name, parameter.ToContextualParameter());
						openApiParameter.Kind = inPath ? OpenApiParameterKind.Path : OpenApiParameterKind.Query;
						// This stub marks every non-body parameter as required, whereas NSwag
						// marks a parameter that has a default value as optional.
						openApiParameter.IsRequired = true;
						operation.Parameters.Add(openApiParameter);
					}
					Type returned = method.ReturnType.IsGenericType && method.ReturnType.GetGenericTypeDefinition() == typeof(Task<>) ? method.ReturnType.GetGenericArguments()[0] : method.ReturnType;
					var response = new OpenApiResponse { Description = "OK" };
					if (!typeof(HttpResponseMessage).IsAssignableFrom(returned) && !typeof(IHttpActionResult).IsAssignableFrom(returned))
					{
						response.Schema = generator.SchemaGenerator.GenerateWithReferenceAndNullability<JsonSchema>(returned.ToContextualType(), false, resolver);
					}
					operation.Responses["200"] = response;
					// Here only the first HTTP method of the attribute gets an operation, whereas
					// NSwag adds one operation for each method.
					var description = new OpenApiOperationDescription { Path = path, Method = verb.HttpMethods[0].Method.ToLowerInvariant(), Operation = operation };
					var context = new OperationProcessorContext(document, description, controller, method, generator, resolver, settings, descriptions);
					if (settings.OperationProcessors.All(processor => processor.Process(context)))
					{
						descriptions.Add(description);
						if (!document.Paths.TryGetValue(path, out OpenApiPathItem pathItem))
						{
							document.Paths[path] = pathItem = new OpenApiPathItem();
						}
						pathItem[description.Method] = operation;
					}
				}
			}
			return document;
		}
	}
}
