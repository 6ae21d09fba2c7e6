using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Renraro.APIService.Model.Models.Report;
using Renraro.Utils;
using Pims.Web.APIServices.Report;
using Renraro.Lib.Exceptions;
using Renraro.Lib.Types.BasicTypes;
using Pims.Web.Authentication;
using Pims.Web;
using Renraro.Web;

namespace Renraro.APIService.Controllers
{
	/// <summary>Controller for handling report operations</summary>
	public class ReportsController : BaseController
	{
		/// <summary>Processes a report</summary>
		/// <param name="reportId">The id of the report within PIM to process</param>
		/// <param name="id">The ID of the item processed by the report</param>
		/// <param name="parameters">The parameters given to the report</param>
		/// <param name="language">The language used when generating the report</param>
		/// <param name="streamtype">The type of the output file</param>
		/// <param name="quality">The quality used when streamtype is "pdf"</param>
		/// <param name="action">Ignore</param>
		/// <param name="saveFilename">Ignore</param>
		/// <returns>The resulting file</returns>
		[RenraroApiAuthentication]
		[HttpPost]
		[Route("reports/{reportId}/process")]
		public async Task<HttpResponseMessage> ReportProcess(int reportId, [FromUri]string id, [FromBody]ReportParameters[] parameters, [FromUri]string language = null, [FromUri]string streamtype = "pdf", [FromUri]string quality = null, [FromUri]string action = null, [FromUri]string saveFilename = null)
		{
			// A null language gives a null length. The length is checked before the report server
			// does any work.
			ArgumentValidation.ThrowIfLargerThan(language?.Length, LanguageParameterMaxLength, nameof(language), "The specified language is invalid.");

			var serverResult = await new ReportServer().ProcessRequestAsync(reportId, id, language, parameters, streamtype, quality, action, saveFilename);

			var result = Request.CreateResponse(HttpStatusCode.OK);
			result.Content = new ByteArrayContent(serverResult.ReportData);
			result.Content.Headers.ContentDisposition = HeaderUtils.CreateContentDispositionHeader(true, serverResult.FileName);
			// The content type comes from the returned file name, not from the requested
			// streamtype.
			result.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(MimeTypes.GetMimeTypeFromFileName(serverResult.FileName));
			// Without this header, browser scripts in cross-origin calls cannot read
			// Content-Disposition and so cannot see the file name.
			result.Content.Headers.Add("Access-Control-Expose-Headers", "Content-Disposition");

			return result;
		}
	}
}
