using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Threading;
using System.Threading.Tasks;
using Pims.Web.APIServices.Media;
using System.Web;
using System.Collections.Generic;
using Pims.Dal;
using Renraro.Api;
using Renraro.Data;
using Pims.Dal.MediaService;
using Pims.Web;

namespace Renraro.APIService.Controllers
{
	/// <summary>
	/// Provides media services.
	/// </summary>
	public class MediaServiceController : ApiController
	{
		/// <summary>
		/// The wrapped implementation of the media service processing
		/// </summary>
		private static MediaServiceHelper _mediaServiceHelper;

		/// <summary>
		/// Ensure that the media service is ready for processing
		/// </summary>
		/// <param name="controllerContext">Supplied by the Web API framework</param>
		protected override void Initialize(System.Web.Http.Controllers.HttpControllerContext controllerContext)
		{
			base.Initialize(controllerContext);
			// The helper is static, so it is built once per application domain using the paths of
			// the first request. Later requests reuse those paths.
			if (_mediaServiceHelper == null)
			{
				var requestPath = HttpContext.Current.Request.PhysicalPath;
				var applicationPath = HttpContext.Current.Request.PhysicalApplicationPath;
				_mediaServiceHelper = new MediaServiceHelper(applicationPath, requestPath);
			}
			// Settings are initialized on every request, not only when the helper is created.
			_mediaServiceHelper.InitializeSettings();
		}

		/// <summary>
		/// Retrieves a file. Used to enable fallback to core when no image manipulation is configured
		/// </summary>
		/// <returns>A task that represents that data retrieval job running behind the scenes</returns>
		[Route("file/{binaryId:guid}/{fileName}")]
		[HttpGet]
		[AllowAnonymous]
		public async Task<HttpResponseMessage> GetFileAsync(Guid binaryId, string fileName, CancellationToken cancellationToken)
		{
			// Unlike the image routes, the file name is passed on without validation and keeps its
			// extension.
			var queryString = HttpContext.Current.Request.QueryString;
			var parameters = MediaServiceHelper.GetRequestParameters(queryString, binaryId, fileName);

			return await processRequestAsync(Request, parameters, RequestType.File, cancellationToken);
		}

		/// <summary>
		/// Retrieves an image
		/// </summary>
		/// <returns>A task that represents that data retrieval job running behind the scenes</returns>
		[Route("image/{binaryId:guid}/{fileName}")]
		[HttpGet]
		[AllowAnonymous]
		public async Task<HttpResponseMessage> GetImageAsync(Guid binaryId, string fileName, CancellationToken cancellationToken)
		{
			return await processImageRequestAsync(RequestType.Image, binaryId, fileName, cancellationToken);
		}

		/// <summary>
		/// Retrieves a watermarked image
		/// </summary>
		/// <returns>A task that represents that data retrieval job running behind the scenes</returns>
		[Route("wimage/{binaryId:guid}/{fileName}")]
		[HttpGet]
		[AllowAnonymous]
		public async Task<HttpResponseMessage> GetWatermarkedImage(Guid binaryId, string fileName, CancellationToken cancellationToken)
		{
			return await processImageRequestAsync(RequestType.WatermarkedImage, binaryId, fileName, cancellationToken);
		}

		/// <summary>
		/// Retrieves an image not resized
		/// </summary>
		/// <returns>A task that represents that data retrieval job running behind the scenes</returns>
		[Route("uimage/{binaryId:guid}/{fileName}")]
		[HttpGet]
		[AllowAnonymous]
		public async Task<HttpResponseMessage> GetUncachedImage(Guid binaryId, string fileName, CancellationToken cancellationToken)
		{
			return await processImageRequestAsync(RequestType.UncachedImage, binaryId, fileName, cancellationToken);
		}

		private async Task<HttpResponseMessage> processImageRequestAsync(RequestType requestType, Guid binaryId, string fileName, CancellationToken cancellationToken)
		{
			if (!ImageFileNameValidator.IsValidImageFileName(fileName))
			{
				return Request.CreateErrorResponse(System.Net.HttpStatusCode.BadRequest, "Invalid filename");
			}
			// The name is validated with its extension, and only the extension is removed: for
			// example, "photo.jpg" becomes "photo".
			fileName = System.IO.Path.GetFileNameWithoutExtension(fileName);
			var httpContext = HttpContext.Current;
			var parameters = MediaServiceHelper.GetRequestParameters(httpContext.Request.QueryString, binaryId, fileName);
			return await processRequestAsync(Request, parameters, requestType, cancellationToken);
		}

		private async Task<HttpResponseMessage> processRequestAsync(HttpRequestMessage request, Dictionary<string, string> requestParams, RequestType requestType, CancellationToken cancellationToken)
		{
			return await _mediaServiceHelper.ProcessRequestAsync(getBinaries(), request, requestParams, requestType, cancellationToken);
		}

		private static IBinaries getBinaries()
		{
			var connectionStringSettings = new RenraroConnectionStringSettings();
			var renraroApi = RenraroApi.GetInstance(connectionStringSettings);
			return renraroApi.Connection.DAL.Binaries;
		}
	}
}
