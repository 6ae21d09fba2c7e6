/*
 * Drives the import endpoints through multipart uploads and JSON posts, reads back what was
 * stored, and checks ApiConvert's mappings. The job test needs a running application server to
 * pick up the job, since it polls until the job reports Finished.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json.Linq;
using Pims.Dal;
using Renraro.APIService.Controllers;
using Renraro.APIService.Model;
using Renraro.Model;
using Renraro.Model.ImporterCommon;
using Renraro.Model.ImporterStandardItems;
using Xunit;

namespace Renraro.APIService.Tests
{
	public class ImportTests
	{
		private static HttpResponseMessage upload(string route, string fileName, byte[] data)
		{
			// The file goes into the multipart field "file" under the given file name.
			var content = new MultipartFormDataContent { { new ByteArrayContent(data), "file", fileName } };
			return Site.Client.PostAsync("import/" + route, content).Result;
		}

		/// <summary>
		/// The four signature bytes are all that ZipUtil.StartsWith compares, so the three bytes
		/// after them are only filler.
		/// </summary>
		private static readonly byte[] zipBytes = { 0x50, 0x4B, 0x03, 0x04, 1, 2, 3 };
		/// <summary>
		/// Two bytes are fewer than any signature, so StartsWith fails on the short read before it
		/// compares anything.
		/// </summary>
		private static readonly byte[] textBytes = { (byte)'h', (byte)'i' };

		[Fact]
		public void UploadImportFile_StoresExcelFilesOnly()
		{
			JObject binary = JObject.Parse(upload("upload-import-file", "items.xlsx", zipBytes).Body());
			Assert.Equal("items.xlsx", (string)binary["fileName"]);
			Assert.Equal(zipBytes, (byte[])Db.Scalar(Site.ConnectionString, "SELECT data FROM binaries WHERE id = $1", (Guid)binary["binaryId"]));

			HttpResponseMessage text = upload("upload-import-file", "items.txt", textBytes);
			Assert.Equal(HttpStatusCode.UnsupportedMediaType, text.StatusCode);
			Assert.Contains("Supplied import file must be an Excel-file", text.Body());
			// A JSON body instead of multipart form data is also refused with 415.
			Assert.Equal(HttpStatusCode.UnsupportedMediaType, Site.Send(Site.Client, HttpMethod.Post, "import/upload-import-file", "{}").StatusCode);
		}

		[Fact]
		public void UploadAssetFile_StoresZipFilesOnly()
		{
			Assert.Equal(HttpStatusCode.OK, upload("upload-asset-file", "images.zip", zipBytes).StatusCode);
			Assert.Equal(HttpStatusCode.UnsupportedMediaType, upload("upload-asset-file", "images.txt", textBytes).StatusCode);
		}

		[Fact]
		public void Import_StoresAJob_ThatTheApplicationServerFinishes()
		{
			string fileId = (string)JObject.Parse(upload("upload-import-file", "items.xlsx", zipBytes).Body())["binaryId"];
			string body = "{\"importFileGuid\":\"" + fileId + "\",\"settings\":{\"baseFeatureName\":\"Product\",\"keyColumnName\":\"ItemNo\",\"dateFormat\":\"mmddyyyy\"}}";
			int jobId = (int)JObject.Parse(Site.Send(Site.Client, HttpMethod.Post, "import", body).Body())["jobId"];
			// The enum appears as text because the job's parameters are serialized with a
			// StringEnumConverter.
			Assert.Contains("\"DateFormat\":\"mmddyyyy\"", (string)Db.Scalar(Site.ConnectionString, "SELECT parameters FROM jobs WHERE id = $1", jobId));
			// Both Created and Queued read as Queueing, so this check holds until the server
			// starts the job.
			Assert.Equal("Queueing", (string)JObject.Parse(Site.Client.GetStringAsync($"import/job-status/{jobId}").Result)["importJobStatus"]);
			string status = null;
			// Polls up to 20 times at 500 ms, about 10 seconds in all, for the server to finish
			// the job.
			for (int i = 0; i < 20 && status != "Finished"; i++)
			{
				Thread.Sleep(500);
				status = (string)JObject.Parse(Site.Client.GetStringAsync($"import/job-status/{jobId}").Result)["importJobStatus"];
			}
			Assert.Equal("Finished", status);

			// An id that no job has gives 404, while id 0 is refused as a bad argument with 400.
			Assert.Equal(HttpStatusCode.NotFound, Site.Client.GetAsync($"import/job-status/{jobId + 100000}").Result.StatusCode);
			Assert.Equal(HttpStatusCode.BadRequest, Site.Client.GetAsync("import/job-status/0").Result.StatusCode);
		}

		/// <summary>
		/// The second body has no settings and the third has no base feature name; every body must
		/// give 400.
		/// </summary>
		[Theory]
		[InlineData("{\"importFileGuid\":\"00000000-0000-0000-0000-000000000000\",\"settings\":{\"baseFeatureName\":\"Product\"}}")]
		[InlineData("{\"importFileGuid\":\"3f2504e0-4f89-11d3-9a0c-0305e82c3301\"}")]
		[InlineData("{\"importFileGuid\":\"3f2504e0-4f89-11d3-9a0c-0305e82c3301\",\"settings\":{\"keyColumnName\":\"ItemNo\"}}")]
		public void Import_RefusesIncompleteParameters(string body)
		{
			Assert.Equal(HttpStatusCode.BadRequest, Site.Send(Site.Client, HttpMethod.Post, "import", body).StatusCode);
		}

		[Fact]
		public void ApiConvert_MapsDateFormatsAndJobStates()
		{
			var settings = (ImportStandardItemsSettings)ApiConvert.CreateImportSettingsFromApiImportSettings(
				new PApiImportSettings { BaseFeatureName = "Product", DateFormat = PApiImportDateFormat.mmddyyyy });
			Assert.Equal(ImportDateFormat.mmddyyyy, settings.DateFormat);
			// No number format was sent, so NumberFormat stays null.
			Assert.Null(settings.NumberFormat);
			Assert.Equal(PApiImportJobStatusEnum.Queueing, ApiConvert.JobStatusToApiImportJobStatusEnum(JobStatus.Created));
			Assert.Equal(PApiImportJobStatusEnum.Queueing, ApiConvert.JobStatusToApiImportJobStatusEnum(JobStatus.Queued));
			Assert.Equal(PApiImportJobStatusEnum.Failed, ApiConvert.JobStatusToApiImportJobStatusEnum(JobStatus.Failed));
		}
	}
}
