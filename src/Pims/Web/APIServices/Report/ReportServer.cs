using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Pims.Dal;
using Renraro.APIService.Model.Models.Report;
using Renraro.Data;
using Renraro.Lib.Exceptions;
using Renraro.Reporting;
using Renraro.Utils;
using Renraro.Web;

namespace Pims.Web.APIServices.Report
{
	/// <summary>A processed report and the name of its file.</summary>
	public class ReportResult
	{
		public byte[] ReportData { get; set; }
		public string FileName { get; set; }
	}

	/// <summary>Processes reports: the report definition's title, the item's values and the parameters, rendered by the report engine.</summary>
	public class ReportServer
	{
		private readonly string connectionString = new RenraroConnectionStringSettings().DatabaseConnectionString;

		/// <summary>The report of the item; an unknown report id throws NotFoundException. Quality, action and saveFilename are not used.</summary>
		public Task<ReportResult> ProcessRequestAsync(int reportId, string id, string language, ReportParameters[] parameters, string streamtype, string quality, string action, string saveFilename)
		{
			object[] report = Db.Query(connectionString, "SELECT name, title FROM reports WHERE id = $1", reportId).FirstOrDefault()
				?? throw new NotFoundException($"No report with id {reportId}");
			var lines = new List<string>();
			if (language != null)
			{
				lines.Add("Language: " + language);
			}
			lines.AddRange(Db.Query(connectionString, "SELECT name || ': ' || coalesce(value, '') FROM item_values WHERE item_id::text = $1 ORDER BY name", id).Select(r => (string)r[0]));
			lines.AddRange((parameters ?? new ReportParameters[0]).Select(p => p.Name + ": " + p.Value));
			return Task.FromResult(new ReportResult { ReportData = ReportEngine.RenderPdf((string)report[1], lines), FileName = report[0] + "." + streamtype });
		}

		/// <summary>The same from the query string (reportId, id, language, streamtype...), written to the response; unknown report 404.</summary>
		public async Task ProcessRequestAsync(HttpContext context)
		{
			NameValueCollection query = context.Request.QueryString;
			try
			{
				ReportResult result = await ProcessRequestAsync(int.Parse(query["reportId"]), query["id"], query["language"], null, query["streamtype"] ?? "pdf", query["quality"], query["action"], query["saveFilename"]);
				context.Response.ContentType = MimeTypes.GetMimeTypeFromFileName(result.FileName);
				context.Response.AddHeader("Content-Disposition", HeaderUtils.CreateContentDispositionHeader(true, result.FileName).ToString());
				context.Response.BinaryWrite(result.ReportData);
			}
			catch (NotFoundException exception)
			{
				context.Response.StatusCode = 404;
				context.Response.Write(exception.Message);
			}
		}
	}
}
