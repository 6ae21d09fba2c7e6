using System.Web;

namespace Renraro.Utils
{
	public static class MimeTypes
	{
		/// <summary>The MIME type for the file name's extension, application/octet-stream if unknown.</summary>
		public static string GetMimeTypeFromFileName(string fileName)
		{
			return MimeMapping.GetMimeMapping(fileName);
		}
	}
}
