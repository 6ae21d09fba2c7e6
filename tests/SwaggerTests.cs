/*
 * Checks the generated Swagger document and the two schema processors. The first test reads
 * swagger.json from the running site. It checks for the listed paths, the operation id, tags and
 * parameters of GET /token, the multipart upload schema, the import body reference and the enum
 * names. The second test builds a schema in process with both processors added, so it needs no
 * server.
 */
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NJsonSchema;
using NJsonSchema.Generation;
using NJsonSchema.NewtonsoftJson.Generation;
using Pims.Web.Swagger.Processors;
using Xunit;

namespace Renraro.APIService.Tests
{
	public class SwaggerTests
	{
		[Fact]
		public void Document_ListsTheControllersOperationsThroughTheProcessors()
		{
			JObject document = JObject.Parse(Site.Anonymous.GetStringAsync("swagger/v1/swagger.json").Result);
			Assert.Equal("Renraro Api", (string)document["info"]["title"]);
			var paths = (JObject)document["paths"];
			// Each of these paths must be present, and a missing one gives a null token.
			foreach (string path in new[] { "/token", "/oauth2/token", "/get-version", "/execute-action/{actionId}", "/data", "/import", "/import/job-status/{jobId}", "/file/{binaryId}/{fileName}", "/uimage/{binaryId}/{fileName}", "/reports/{reportId}/process" })
			{
				Assert.NotNull(paths[path]);
			}
			JToken getToken = paths["/token"]["get"];
			Assert.Equal("Token_Get", (string)getToken["operationId"]);
			Assert.Equal(new[] { "Token" }, getToken["tags"].Values<string>());
			// Casting a missing "required" property gives null, so the third token parameter must
			// leave "required" out rather than set it to false.
			Assert.Equal(new bool?[] { true, true, null }, getToken["parameters"].Select(p => (bool?)p["required"]));
			Assert.Equal("binary", (string)paths["/import/upload-import-file"]["post"]["requestBody"]["content"]["multipart/form-data"]["schema"]["properties"]["file"]["format"]);
			Assert.Equal("#/components/schemas/PApiImportParameters", (string)paths["/import"]["post"]["requestBody"]["content"]["application/json"]["schema"]["$ref"]);
			JToken status = document["components"]["schemas"]["PApiImportJobStatusEnum"];
			// x-enum-varnames must match the enum values one for one and in the same order.
			Assert.Equal(status["enum"].Values<string>(), status["x-enum-varnames"].Values<string>());
			Assert.Contains("Finished", status["enum"].Values<string>());

			// The Swagger UI page must link to the JSON document by that exact path.
			Assert.Contains("href=\"/swagger/v1/swagger.json\"", Site.Anonymous.GetStringAsync("swagger").Result);
		}

		/// <summary>
		/// Known is reached only through this attribute and never through a property, so its
		/// definition can only come from the known-types processor.
		/// </summary>
		[KnownType(typeof(Known))]
		private class WithKnownType
		{
			/// <summary>
			/// Optional is nullable, yet it is marked Required.Always to test that the processor
			/// still drops it from the required list.
			/// </summary>
			[JsonProperty(Required = Required.Always)]
			public int? Optional { get; set; }
			[JsonProperty(Required = Required.Always)]
			public int Count { get; set; }
		}

		private class Known
		{
			public string Name { get; set; }
		}

		[Fact]
		public void SchemaProcessors_AddKnownTypesAndLeaveNullablePropertiesOptional()
		{
			var settings = new NewtonsoftJsonSchemaGeneratorSettings();
			settings.SchemaProcessors.Add(new KnowTypesSchemaProcessor());
			settings.SchemaProcessors.Add(new OptionalParameterProcessor());
			JsonSchema schema = JsonSchema.FromType<WithKnownType>(settings);
			Assert.Contains("Known", schema.Definitions.Keys);
			// Of the two properties marked Required.Always, only the non-nullable Count stays
			// required.
			Assert.Equal(new[] { "Count" }, schema.RequiredProperties);
		}
	}
}
