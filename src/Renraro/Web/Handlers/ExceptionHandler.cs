using System;
using System.Net;
using System.Net.Http;
using System.Web.Http.Filters;
using Renraro.Lib.Exceptions;

namespace Renraro.Web.Handlers
{
	/// <summary>
	/// Turns the exceptions that the controllers throw into status codes, with the message as body.
	/// Any other exception stays a 500.
	/// </summary>
	public class ExceptionHandler : ExceptionFilterAttribute
	{
		public override void OnException(HttpActionExecutedContext context)
		{
			HttpStatusCode? status = statusOf(context.Exception);
			if (status != null)
			{
				context.Response = context.Request.CreateErrorResponse(status.Value, context.Exception.Message);
			}
		}

		private static HttpStatusCode? statusOf(Exception exception)
		{
			switch (exception)
			{
				case NotFoundException _: return HttpStatusCode.NotFound;
				case ArgumentException _: return HttpStatusCode.BadRequest;
				case UnsupportedMediaTypeException _: return HttpStatusCode.UnsupportedMediaType;
				case ApplicationServerNotRunningException _: return HttpStatusCode.ServiceUnavailable;
				case UnauthorizedAccessException _: return HttpStatusCode.Unauthorized;
				default: return null;
			}
		}
	}
}
