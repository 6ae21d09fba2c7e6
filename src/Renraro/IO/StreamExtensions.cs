using System.IO;
using Renraro.Utils;

namespace Renraro.IO
{
	public static class StreamExtensions
	{
		private static readonly byte[] compoundFileSignature = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

		/// <summary>The rest of the stream.</summary>
		public static byte[] GetBinaryData(this Stream stream)
		{
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				return memory.ToArray();
			}
		}

		/// <summary>True for an .xlsx (a zip file) or .xls (a compound file); the stream is read from its start.</summary>
		public static bool IsExcelFile(this Stream stream)
		{
			return ZipUtil.QuickCheckIfIsZipFile(stream) || ZipUtil.StartsWith(stream, compoundFileSignature);
		}
	}
}
