/*
 * Checks that a stored report renders to a PDF, both through the authenticated process route and
 * through the anonymous Report.ashx handler. One report and one item with a Name value are
 * inserted once and shared by both tests. Each PDF response must pass the same header checks. The
 * body is then searched for literal text operands such as "(Name: Blue shirt)".
 */
using System.Net;
using System.Net.Http;
using System.Text;
using Pims.Dal;
using Xunit;

namespace Renraro.APIService.Tests
{
	public class ReportTests
	{
		/// <summary>
		/// Static initializers run once, when the class is first used, so both tests share this
		/// report row.
		/// </summary>
		private static readonly int reportId = (int)Db.Scalar(Site.ConnectionString, "INSERT INTO reports (name, title) VALUES ('Sheet', 'Product sheet') RETURNING id");
		/// <summary>
		/// The CTE inserts an item, and the SELECT then fills item_values by column position with
		/// the item id, 'Name' and 'Blue shirt'. RETURNING item_id yields the new item's id.
		/// </summary>
		private static readonly int itemId = (int)Db.Scalar(Site.ConnectionString, "WITH i AS (INSERT INTO items (feature) VALUES ('Product') RETURNING id) INSERT INTO item_values SELECT id, 'Name', 'Blue shirt' FROM i RETURNING item_id");

		private static string pdfText(HttpResponseMessage response)
		{
			Assert.Equal(HttpStatusCode.OK, response.StatusCode);
			Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
			Assert.Equal("attachment; filename=Sheet.pdf", response.Content.Headers.ContentDisposition.ToString());
			// ISO-8859-1 maps every byte to exactly one char, so binary PDF data decodes without
			// loss and its text can be searched.
			string pdf = Encoding.GetEncoding("ISO-8859-1").GetString(response.Content.ReadAsByteArrayAsync().Result);
			Assert.StartsWith("%PDF-", pdf);
			return pdf;
		}

		[Fact]
		public void ProcessReport_RendersTheItemsValuesAndTheParameters()
		{
			string pdf = pdfText(Site.Send(Site.Client, HttpMethod.Post, $"reports/{reportId}/process?id={itemId}", "[{\"name\":\"Title\",\"value\":\"Spring\"}]"));
			Assert.Contains("(Name: Blue shirt)", pdf);
			Assert.Contains("(Title: Spring)", pdf);

			// An id 1000 past the new report is assumed to have no row, which gives a 404.
			Assert.Equal(HttpStatusCode.NotFound, Site.Send(Site.Client, HttpMethod.Post, $"reports/{reportId + 1000}/process?id={itemId}", "[]").StatusCode);
			// The language value "toolonglang" is 11 characters long, and the route rejects it
			// with a 400 before rendering.
			Assert.Equal(HttpStatusCode.BadRequest, Site.Send(Site.Client, HttpMethod.Post, $"reports/{reportId}/process?id={itemId}&language=toolonglang", "[]").StatusCode);
		}

		[Fact]
		public void ReportHandler_RendersTheSameReport()
		{
			Assert.Contains("(Name: Blue shirt)", pdfText(Site.Anonymous.GetAsync($"Report.ashx?reportId={reportId}&id={itemId}").Result));
		}
	}
}
