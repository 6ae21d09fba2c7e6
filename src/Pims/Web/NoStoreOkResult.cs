/*
 * Wraps the standard OK result: the wrapped result negotiates the content and builds the response,
 * and only then is the header set, so the status and body match those of a plain Ok(content).
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Results;

namespace Pims.Web
{
	/// <summary>200 with the content negotiated as usual, and "Cache-Control: no-store".</summary>
	public class NoStoreOkResult<T> : IHttpActionResult
	{
		private readonly OkNegotiatedContentResult<T> ok;

		public NoStoreOkResult(T content, ApiController controller)
		{
			ok = new OkNegotiatedContentResult<T>(content, controller);
		}

		public async Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
		{
			HttpResponseMessage response = await ok.ExecuteAsync(cancellationToken);
			// Replaces any Cache-Control header the negotiated response already had.
			response.Headers.CacheControl = new CacheControlHeaderValue { NoStore = true };
			return response;
		}
	}
}
