/*
 * Registers NSwag's Swagger UI 3 middleware on the OWIN pipeline, generating an OpenAPI 3 document
 * from the controllers in this assembly. The settings callback adds schema and operation
 * processors that shape the generated document. It also supplies JSON serializer settings, so the
 * schemas follow the same naming and enum rules as the serializer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using NJsonSchema;
using NSwag.AspNet.Owin;
using Owin;
using Pims.Web.Swagger.Processors;

namespace Renraro.APIService.AppStart
{
    /// <summary>Startup class for NSwag</summary>
    public class Startup
    {
        /// <summary>Startup method for NSwag configuration</summary>
        /// <param name="app">Application builder</param>
        public void Configuration(IAppBuilder app)
        {
            app.UseSwaggerUi3(typeof(Startup).Assembly, s =>
            {
                s.GeneratorSettings.DefaultUrlTemplate = "api/{controller}/{id}";

                s.GeneratorSettings.Title = "Renraro Api";
                s.GeneratorSettings.FlattenInheritanceHierarchy = true;
                s.GeneratorSettings.SchemaType = SchemaType.OpenApi3;
                s.GeneratorSettings.SchemaProcessors.Add(new XEnumVarnamesNswagSchemaProcessor());
                s.GeneratorSettings.SchemaProcessors.Add(new KnowTypesSchemaProcessor());
                s.GeneratorSettings.SchemaProcessors.Add(new OptionalParameterProcessor());
                s.GeneratorSettings.OperationProcessors.Add(new MultipartOperationProcessor());
                s.GeneratorSettings.OperationProcessors.Add(new RequestBodyOperationProcessor());
                s.GeneratorSettings.OperationProcessors.Add(new OperationIDProcessor());
                s.GeneratorSettings.OperationProcessors.Add(new TagOperationProcessor());
                s.GeneratorSettings.OperationProcessors.Add(new ReApplyOptionalRouteParameterOperationFilter());
                // References are emitted without sibling properties, so a referenced schema is
                // never combined with extra keywords in the same object.
                s.GeneratorSettings.AllowReferencesWithProperties = false;
                // Camel-case names and StringEnumConverter give, for example, property FileSize as
                // fileSize and enum values as their names instead of integers.
                JsonSerializerSettings jsonSettings = new JsonSerializerSettings();
                jsonSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
                jsonSettings.Converters.Add(new StringEnumConverter());
                s.GeneratorSettings.SerializerSettings = jsonSettings;
            });
        }
    }
}
