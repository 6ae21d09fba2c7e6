/*
 * Configures Web API at startup: attribute routes with a conventional api/{controller}/{id}
 * fallback, Json.NET output with camelCase property names and enums written as strings, a global
 * exception filter, and an ImageMagick time limit.
 */
using Newtonsoft.Json.Serialization;
using Renraro.Drawing;
using System;
using System.Configuration;
using System.Web.Http;

namespace Renraro.APIService
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            config.Formatters.JsonFormatter.UseDataContractJsonSerializer = false;
            config.Formatters.JsonFormatter.SerializerSettings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
            config.Filters.Add(new Web.Handlers.ExceptionHandler());

            SetImageMagickResourceLimits();
        }

        public static void SetImageMagickResourceLimits()
        {
            // Five minutes is used unless the ImageMagic:Limits:Time app setting exists and parses
            // as a TimeSpan; for example, "00:02:30" gives two and a half minutes. An unparseable
            // value silently keeps five minutes.
            TimeSpan timeout = TimeSpan.FromMinutes(5);
            var timeoutStr = ConfigurationManager.AppSettings["ImageMagic:Limits:Time"];
            if (timeoutStr != null
                    && TimeSpan.TryParse(timeoutStr, out TimeSpan timeLimit))
            {
                timeout = timeLimit;
            }

            PImageHandlerIM.SetResourceLimits(timeout);
        }
    }
}
