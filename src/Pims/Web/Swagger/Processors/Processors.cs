/*
 * Processors that shape the OpenAPI document NSwag generates. The schema processors adjust each
 * type's JSON schema: enum names, schemas of known types, and nullable properties that are not
 * required. The operation processors adjust each controller action: request bodies, operation ids,
 * tags and optional parameters. Each operation processor returns true, so the operation stays in
 * the document. Operation ids and tags both use OperationIDProcessor.ControllerName, so they
 * always name the controller the same way.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web.Http;
using Namotion.Reflection;
using NJsonSchema;
using NJsonSchema.Generation;
using NSwag;
using NSwag.Annotations;
using NSwag.Generation.Processors;
using NSwag.Generation.Processors.Contexts;

namespace Pims.Web.Swagger.Processors
{
	/// <summary>Writes an enum's member names as "x-enum-varnames", so that generated clients can name the values.</summary>
	public class XEnumVarnamesNswagSchemaProcessor : ISchemaProcessor
	{
		public void Process(SchemaProcessorContext context)
		{
			if (context.ContextualType.Type.IsEnum)
			{
				// ExtensionData may be null on a new schema, so it is created before the key is
				// written.
				context.Schema.ExtensionData = context.Schema.ExtensionData ?? new System.Collections.Generic.Dictionary<string, object>();
				// An x-enum-varnames entry that is already there is replaced.
				context.Schema.ExtensionData["x-enum-varnames"] = Enum.GetNames(context.ContextualType.Type);
			}
		}
	}

	/// <summary>Adds the schemas of the types that a type names in [KnownType] to the document.</summary>
	public class KnowTypesSchemaProcessor : ISchemaProcessor
	{
		public void Process(SchemaProcessorContext context)
		{
			// Attributes without a Type are skipped. Each known type is generated through the
			// resolver, which registers its schema in the document even when no property refers to
			// it.
			foreach (KnownTypeAttribute knownType in context.ContextualType.Type.GetCustomAttributes<KnownTypeAttribute>().Where(a => a.Type != null))
			{
				context.Generator.GenerateWithReference<JsonSchema>(knownType.Type.ToContextualType(), context.Resolver);
			}
		}
	}

	/// <summary>Nullable properties are not required.</summary>
	public class OptionalParameterProcessor : ISchemaProcessor
	{
		public void Process(SchemaProcessorContext context)
		{
			// Only Nullable<T> properties count; properties of reference types keep their required
			// flag.
			foreach (PropertyInfo property in context.ContextualType.Type.GetProperties().Where(p => Nullable.GetUnderlyingType(p.PropertyType) != null))
			{
				// Names are matched ignoring case, since schema property names may be camel-cased;
				// for example, the property Count matches the schema key count.
				foreach (JsonSchemaProperty schemaProperty in context.Schema.Properties.Where(p => string.Equals(p.Key, property.Name, StringComparison.OrdinalIgnoreCase)).Select(p => p.Value))
				{
					schemaProperty.IsRequired = false;
				}
			}
		}
	}

	/// <summary>[OpenApiBodyParameter("multipart/form-data")] gives a multipart body with a file field.</summary>
	public class MultipartOperationProcessor : IOperationProcessor
	{
		public bool Process(OperationProcessorContext context)
		{
			// With no attribute, the comparison with true is false, so the operation is left
			// unchanged.
			if (context.MethodInfo.GetCustomAttribute<OpenApiBodyParameterAttribute>()?.MimeTypes.Contains("multipart/form-data") == true)
			{
				var schema = new JsonSchema { Type = JsonObjectType.Object };
				schema.Properties["file"] = new JsonSchemaProperty { Type = JsonObjectType.String, Format = JsonFormatStrings.Binary };
				// Any request body set before is replaced; if RequestBodyOperationProcessor also
				// runs, whichever of the two runs later decides the body.
				context.OperationDescription.Operation.RequestBody = new OpenApiRequestBody { Content = { ["multipart/form-data"] = new OpenApiMediaType { Schema = schema } } };
			}
			return true;
		}
	}

	/// <summary>The [FromBody] parameter becomes the JSON request body.</summary>
	public class RequestBodyOperationProcessor : IOperationProcessor
	{
		public bool Process(OperationProcessorContext context)
		{
			// Only the first [FromBody] parameter is used.
			ParameterInfo body = context.MethodInfo.GetParameters().FirstOrDefault(p => p.GetCustomAttribute<FromBodyAttribute>() != null);
			if (body != null)
			{
				// The false argument generates the body schema as not nullable.
				JsonSchema schema = context.SchemaGenerator.GenerateWithReferenceAndNullability<JsonSchema>(body.ParameterType.ToContextualType(), false, context.SchemaResolver);
				context.OperationDescription.Operation.RequestBody = new OpenApiRequestBody { Name = body.Name, Content = { ["application/json"] = new OpenApiMediaType { Schema = schema } } };
			}
			return true;
		}
	}

	/// <summary>The operation id is "Controller_Action", e.g. "Token_Get".</summary>
	public class OperationIDProcessor : IOperationProcessor
	{
		public bool Process(OperationProcessorContext context)
		{
			// For example, ProductsController.Get gives Products_Get; overloads that share a
			// method name get the same id.
			context.OperationDescription.Operation.OperationId = ControllerName(context) + "_" + context.MethodInfo.Name;
			return true;
		}

		/// <summary>The controller's name without "Controller".</summary>
		internal static string ControllerName(OperationProcessorContext context)
		{
			string name = context.ControllerType.Name;
			// The suffix check is case-sensitive, and a name without it is kept whole, so Token
			// stays Token.
			return name.EndsWith("Controller") ? name.Substring(0, name.Length - "Controller".Length) : name;
		}
	}

	/// <summary>The operation's one tag is the controller's name.</summary>
	public class TagOperationProcessor : IOperationProcessor
	{
		public bool Process(OperationProcessorContext context)
		{
			// Clearing the tags first drops any tag set before, so each operation ends with
			// exactly one tag.
			context.OperationDescription.Operation.Tags.Clear();
			context.OperationDescription.Operation.Tags.Add(OperationIDProcessor.ControllerName(context));
			return true;
		}
	}

	/// <summary>Parameters with a default value are not required.</summary>
	public class ReApplyOptionalRouteParameterOperationFilter : IOperationProcessor
	{
		public bool Process(OperationProcessorContext context)
		{
			// Only defaults declared in the method signature count, and names must match exactly,
			// case included.
			foreach (ParameterInfo parameter in context.MethodInfo.GetParameters().Where(p => p.HasDefaultValue))
			{
				foreach (OpenApiParameter openApiParameter in context.OperationDescription.Operation.Parameters.Where(p => p.Name == parameter.Name))
				{
					openApiParameter.IsRequired = false;
				}
			}
			return true;
		}
	}
}
