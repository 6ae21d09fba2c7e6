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

		/// <summary>
		/// Resizes the image, keeping its aspect where only one of width and height is given (0: not
		/// given, both 0: not resized), and draws the watermark text across it in the font of that file,
		/// unless the text is null.
		/// </summary>
		public static byte[] Process(byte[] data, int width, int height, string watermarkText, string watermarkFontFile)
		{
			using (var image = new MagickImage(data))
			{
				if (width > 0 || height > 0)
				{
					image.Resize((uint)width, (uint)height);
				}
				if (watermarkText != null)
				{
					image.Settings.Font = watermarkFontFile;
					image.Settings.FontPointsize = Math.Max(8, image.Height / 6);
					image.Settings.FillColor = new MagickColor(255, 255, 255, 160);
					image.Annotate(watermarkText, Gravity.Center);
				}
				return image.ToByteArray();
			}
		}
	}
}
