using System;
using ImageMagick;

namespace Renraro.Drawing
{
	/// <summary>Image processing with ImageMagick (Magick.NET).</summary>
	public static class PImageHandlerIM
	{
		/// <summary>Sets how long ImageMagick may work on one image.</summary>
		public static void SetResourceLimits(TimeSpan timeLimit)
		{
			ResourceLimits.Time = (ulong)timeLimit.TotalSeconds;
		}
	}
}
