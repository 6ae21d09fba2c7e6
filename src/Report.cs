/*
 * Async HTTP handler that passes each request to a new ReportServer. IsReusable is false, so
 * ASP.NET does not reuse an instance across requests.
 */
using Pims.Web.APIServices.Report;
using System.Threading.Tasks;
using System.Web;

namespace Renraro.APIService
{
    public class Report : HttpTaskAsyncHandler
    {
        public override async Task ProcessRequestAsync(HttpContext context)
        {
            await new ReportServer().ProcessRequestAsync(context);
        }

        public override bool IsReusable
        {
            get { return false; }
        }
    }
}
