using System.Net.Http.Headers;

namespace Renraro.Web
{
	public static class HeaderUtils
	{
		/// <summary>"attachment" (a download) or "inline", with the file name.</summary>
		public static ContentDispositionHeaderValue CreateContentDispositionHeader(bool attachment, string fileName)
		{
			return new ContentDispositionHeaderValue(attachment ? "attachment" : "inline") { FileName = fileName };
		}
	}
}
