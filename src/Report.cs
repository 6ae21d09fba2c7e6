using Pims.Web.APIServices.Report;
using System.Threading.Tasks;
using System.Web;

namespace Renraro.APIService
{
    /// <summary>
    /// Serves reports through a fresh ReportServer for each request.
    /// </summary>
    public class Report : HttpTaskAsyncHandler
    {
        public override async Task ProcessRequestAsync(HttpContext context)
        {
            ReportServer server = new ReportServer();
            await server.ProcessRequestAsync(context);
        }

        /// <summary>
        /// A new handler instance is created for every request.
        /// </summary>
        public override bool IsReusable
        {
            get { return false; }
        }
    }
}
