/*
 * Hooks for the application's lifetime events. On start, the Web API configuration is registered
 * once through WebApiConfig.Register. On an unhandled error, the current time, the request URL and
 * the last error's message are written to the trace log. The begin-request, authenticate and end
 * handlers do nothing.
 */
using System;
using System.Diagnostics;
using System.Web;
using System.Web.Http;

namespace Renraro.APIService
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {
        }

        protected void Application_Error(object sender, EventArgs e)
        {
            string url = HttpContext.Current.Request.Url.ToString();
            Trace.TraceError(
                string.Format("\r\n\r\n------------------------------------------\r\nApplication_Error: {0}\r\n=================='\r\nLastUrl  : {1}\r\nLastError: {2}\r\n",
                    DateTime.Now, url, Server.GetLastError().Message));
        }

        protected void Application_End(object sender, EventArgs e)
        {
        }
    }
}
