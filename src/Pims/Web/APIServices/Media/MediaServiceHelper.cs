using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Pims.Dal;
using Pims.Dal.MediaService;
using Renraro.Drawing;
using Renraro.Utils;

namespace Pims.Web.APIServices.Media
{
	/// <summary>What a media request asks for.</summary>
	public enum RequestType
	{
		/// <summary>The stored bytes as they are.</summary>
		File,
		/// <summary>The image resized to the width and height of the query string, cached on disk.</summary>
		Image,
		/// <summary>As Image, with the watermark text drawn on it.</summary>
		WatermarkedImage,
		/// <summary>The stored image, neither resized nor cached.</summary>
		UncachedImage
	}

	public static class ImageFileNameValidator
	{
		private static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".tif", ".tiff", ".webp" };

		public static bool IsValidImageFileName(string fileName)
		{
			return imageExtensions.Contains(Path.GetExtension(fileName).ToLowerInvariant());
		}
	}

	/// <summary>Serves stored binaries as files and images; settings: MediaService:CacheFolder, :WatermarkText, :WatermarkFont.</summary>
	public class MediaServiceHelper
	{
		private readonly string applicationPath;
		private string cacheFolder;
		private string watermarkText;
		private string watermarkFont;

		public MediaServiceHelper(string applicationPath, string requestPath)
		{
			this.applicationPath = applicationPath;
		}

		public void InitializeSettings()
		{
			cacheFolder = Path.Combine(applicationPath, ConfigurationManager.AppSettings["MediaService:CacheFolder"]);
			watermarkText = ConfigurationManager.AppSettings["MediaService:WatermarkText"];
			watermarkFont = ConfigurationManager.AppSettings["MediaService:WatermarkFont"];
		}

		/// <summary>The query string's values by lower-case name, with "binaryid" and "filename".</summary>
		public static Dictionary<string, string> GetRequestParameters(NameValueCollection queryString, Guid binaryId, string fileName)
		{
			Dictionary<string, string> parameters = queryString.AllKeys.Where(key => key != null).ToDictionary(key => key.ToLowerInvariant(), key => queryString[key]);
			parameters["binaryid"] = binaryId.ToString();
			parameters["filename"] = fileName;
			return parameters;
		}

		/// <summary>The binary as the request type asks, typed by the stored file name; an unknown binary gives 404.</summary>
		public Task<HttpResponseMessage> ProcessRequestAsync(IBinaries binaries, HttpRequestMessage request, Dictionary<string, string> parameters, RequestType requestType, CancellationToken cancellationToken)
		{
			Guid binaryId = Guid.Parse(parameters["binaryid"]);
			BinaryData binary = binaries.GetBinaryData(binaryId);
			if (binary == null)
			{
				return Task.FromResult(request.CreateErrorResponse(HttpStatusCode.NotFound, $"No binary with id {binaryId}"));
			}
			byte[] data = binary.Data;
			if (requestType == RequestType.Image || requestType == RequestType.WatermarkedImage)
			{
				int width = intParameter(parameters, "width");
				int height = intParameter(parameters, "height");
				string watermark = requestType == RequestType.WatermarkedImage ? watermarkText : null;
				string cacheFile = Path.Combine(cacheFolder, $"{binaryId}_{width}x{height}{(watermark == null ? "" : "_w")}");
				if (File.Exists(cacheFile))
				{
					data = File.ReadAllBytes(cacheFile);
				}
				else
				{
					data = PImageHandlerIM.Process(data, width, height, watermark, watermarkFont);
					Directory.CreateDirectory(cacheFolder);
					File.WriteAllBytes(cacheFile, data);
				}
			}
			HttpResponseMessage response = request.CreateResponse(HttpStatusCode.OK);
			response.Content = new ByteArrayContent(data);
			response.Content.Headers.ContentType = new MediaTypeHeaderValue(MimeTypes.GetMimeTypeFromFileName(binary.FileName));
			return Task.FromResult(response);
		}

		/// <summary>The number, or 0 when it is missing or not a number.</summary>
		private static int intParameter(Dictionary<string, string> parameters, string name)
		{
			return parameters.TryGetValue(name, out string value) && int.TryParse(value, out int number) ? number : 0;
		}
	}
}
