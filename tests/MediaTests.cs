/*
 * Tests the running site's binary and image routes. Each test first stores a fresh 200x100
 * SteelBlue image as a row in the binaries table, then fetches it over HTTP. The routes checked
 * are file for the exact stored bytes, image for resizing and the disk cache, wimage for the
 * watermark and uimage for the unresized original. The cache test writes into the same folder the
 * server reads, so the test and the server must resolve that folder to one path.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using ImageMagick;
using Pims.Dal;
using Xunit;

namespace Renraro.APIService.Tests
{
	public class MediaTests
	{
		/// <summary>
		/// Goes four folders up from the test output folder into the server's App_Data, so this
		/// only matches the server's cache if that build layout holds.
		/// </summary>
		private static readonly string cacheFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/App_Data/MediaCache"));

		/// <summary>A 200x100 image of the format, stored as a binary.</summary>
		private static (Guid id, byte[] data) storeImage(MagickFormat format, string fileName)
		{
			byte[] data;
			using (var image = new MagickImage(MagickColors.SteelBlue, 200, 100))
			{
				data = image.ToByteArray(format);
			}
			// A new Guid per call keeps each test's rows and cache files apart from those of other
			// tests and earlier runs.
			var id = Guid.NewGuid();
			Db.Query(Site.ConnectionString, "INSERT INTO binaries (id, variant, data_type, file_name, data) VALUES ($1, 'Original', 'File', $2, $3)", id, fileName, data);
			return (id, data);
		}

		private static MagickImage get(string path)
		{
			// The status is asserted before decoding, so a failing route shows up as a status
			// mismatch rather than as an image-decoding error.
			HttpResponseMessage response = Site.Anonymous.GetAsync(path).Result;
			Assert.Equal(HttpStatusCode.OK, response.StatusCode);
			return new MagickImage(response.Content.ReadAsByteArrayAsync().Result);
		}

		[Fact]
		public void File_GivesTheStoredBytes()
		{
			var (id, data) = storeImage(MagickFormat.Jpeg, "photo.jpg");
			HttpResponseMessage response = Site.Anonymous.GetAsync($"file/{id}/photo.jpg").Result;
			Assert.Equal(data, response.Content.ReadAsByteArrayAsync().Result);
			Assert.Equal("image/jpeg", response.Content.Headers.ContentType.MediaType);
			// A random Guid has no row, so the route must answer 404 instead of an empty body.
			Assert.Equal(HttpStatusCode.NotFound, Site.Anonymous.GetAsync($"file/{Guid.NewGuid()}/photo.jpg").Result.StatusCode);
		}

		[Fact]
		public void Image_IsResizedAndThenServedFromTheCache()
		{
			var (id, _) = storeImage(MagickFormat.Png, "photo.png");
			using (MagickImage image = get($"image/{id}/photo.png?width=50"))
			{
				// Only the width is given, so the aspect ratio is kept: 200 to 50 is a factor of
				// 0.25, and 100 times 0.25 gives a height of 25.
				Assert.Equal(new[] { 50u, 25u }, new[] { image.Width, image.Height });
			}
			using (var marker = new MagickImage(MagickColors.Red, 7, 7))
			{
				// Overwrites the cache entry for this width-only request with a 7x7 image, so a
				// 7-pixel-wide answer can only come from the cache.
				marker.Write(Path.Combine(cacheFolder, $"{id}_50x0"), MagickFormat.Png);
			}
			using (MagickImage cached = get($"image/{id}/photo.png?width=50"))
			{
				Assert.Equal(7u, cached.Width);
			}

			// The extension .txt does not name an image, so the route refuses it with a 400 and a
			// message.
			HttpResponseMessage invalid = Site.Anonymous.GetAsync($"image/{id}/photo.txt").Result;
			Assert.Equal(HttpStatusCode.BadRequest, invalid.StatusCode);
			Assert.Contains("Invalid filename", invalid.Body());
		}

		[Fact]
		public void WatermarkedImage_DiffersFromThePlainOne()
		{
			var (id, _) = storeImage(MagickFormat.Png, "photo.png");
			using (MagickImage plain = get($"image/{id}/photo.png?width=50"))
			using (MagickImage watermarked = get($"wimage/{id}/photo.png?width=50"))
			{
				Assert.Equal(50u, watermarked.Width);
				// A nonzero absolute difference means at least one pixel changed, which only the
				// watermark can explain because both images have the same size and source.
				Assert.NotEqual(0, watermarked.Compare(plain, ErrorMetric.Absolute));
			}
		}

		[Fact]
		public void UncachedImage_KeepsItsStoredSize()
		{
			var (id, data) = storeImage(MagickFormat.Jpeg, "photo.jpg");
			HttpResponseMessage response = Site.Anonymous.GetAsync($"uimage/{id}/photo.jpg").Result;
			Assert.Equal(data, response.Content.ReadAsByteArrayAsync().Result);
			// The uimage route must not leave a cache entry behind, just as its name-free
			// `{id}_0x0` file is checked here.
			Assert.False(File.Exists(Path.Combine(cacheFolder, $"{id}_0x0")));
		}
	}
}
