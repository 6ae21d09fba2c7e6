using System.IO;
using System.Linq;

namespace Renraro.Utils
{
	public static class ZipUtil
	{
		private static readonly byte[] zipSignature = { 0x50, 0x4B, 0x03, 0x04 };

		/// <summary>True if the stream starts with a zip file's signature.</summary>
		public static bool QuickCheckIfIsZipFile(Stream stream)
		{
			return StartsWith(stream, zipSignature);
		}

		/// <summary>True if the stream's first bytes are the signature.</summary>
		public static bool StartsWith(Stream stream, byte[] signature)
		{
			stream.Seek(0, SeekOrigin.Begin);
			var head = new byte[signature.Length];
			return stream.Read(head, 0, head.Length) == head.Length && head.SequenceEqual(signature);
		}
	}
}
