/*
 * Runs the data endpoints against a live site and parses query texts directly. Each test seeds its
 * own feature under a fresh name, so its three items are the only ones its queries can match. That
 * keeps the totals exact even when tests share one database.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Pims;
using Pims.Api.Queries;
using Pims.Dal;
using Xunit;

namespace Renraro.APIService.Tests
{
	public class DataTests
	{
		/// <summary>Three items of a new feature, named "Item 1".."Item 3" in id order.</summary>
		private static string seedFeature()
		{
			// The GUID makes the feature name unique to this call, which keeps totalCount at
			// exactly 3.
			string feature = "F" + Guid.NewGuid().ToString("N");
			// Numbering by row_number over id gives "Item 1" the lowest id, which is the order the
			// API sorts by, so names can be compared by position.
			Db.Query(Site.ConnectionString, "WITH i AS (INSERT INTO items (feature) SELECT $1 FROM generate_series(1, 3) RETURNING id) INSERT INTO item_values SELECT id, 'Name', 'Item ' || row_number() OVER (ORDER BY id) FROM i", feature);
			return feature;
		}

		private static int saveSearch(string query)
		{
			return (int)Db.Scalar(Site.ConnectionString, "INSERT INTO search_queries SELECT coalesce(max(search_item_id), 0) + 1, $1 FROM search_queries RETURNING search_item_id", query);
		}

		private static string[] names(HttpResponseMessage response)
		{
			Assert.Equal(HttpStatusCode.OK, response.StatusCode);
			JObject result = JObject.Parse(response.Body());
			// The total counts every item of the feature, not just the page, so it stays 3 even
			// for a one-item page.
			Assert.Equal(3, (int)result["totalCount"]);
			return result["items"].Select(item => (string)item["values"]["Name"]).ToArray();
		}

		[Fact]
		public void PostData_GivesAPageOfTheFeaturesItems_AndRefusesFaultyBodies()
		{
			string query = "{\"Query\":{\"Select\":{\"Index\":0,\"MaxCount\":2,\"Feature\":{\"id\":\"Name\"}},\"From\":{\"id\":\"" + seedFeature() + "\"}}}";
			// Index 0 and MaxCount 2 become OFFSET 0 LIMIT 2, so Item 3 falls off the page.
			// Feature may also be a single object instead of an array.
			Assert.Equal(new[] { "Item 1", "Item 2" }, names(Site.Send(Site.Client, HttpMethod.Post, "data", query)));

			// "[1]" is valid JSON but not an object, and the error body is itself a JSON string,
			// hence the quotes.
			Assert.Equal("\"Body could not be parsed as JSON!\"", Site.Send(Site.Client, HttpMethod.Post, "data", "[1]").Body());
			HttpResponseMessage noFrom = Site.Send(Site.Client, HttpMethod.Post, "data", "{\"Query\":{\"Select\":{\"Index\":0}}}");
			Assert.Equal(HttpStatusCode.BadRequest, noFrom.StatusCode);
			Assert.StartsWith("\"Renraro query is incorrect!", noFrom.Body());
		}

		[Fact]
		public void GetData_RunsSavedXmlAndJsonSearches_WithPagingFromTheUri()
		{
			string feature = seedFeature();
			int xml = saveSearch("<Query><Select><Feature id=\"Name\"/></Select><From id=\"" + feature + "\"/></Query>");
			int json = saveSearch("{\"Query\":{\"Select\":{\"Index\":1,\"Feature\":[{\"id\":\"Name\"}]},\"From\":{\"id\":\"" + feature + "\"}}}");

			// The XML search sets no paging, so all three items come back. The JSON search stores
			// Index 1, so it skips Item 1.
			Assert.Equal(new[] { "Item 1", "Item 2", "Item 3" }, names(Site.Client.GetAsync($"data?searchId={xml}").Result));
			Assert.Equal(new[] { "Item 2", "Item 3" }, names(Site.Client.GetAsync($"data?searchId={json}").Result));
			// Index and maxCount from the URI replace the saved paging: OFFSET 1 LIMIT 1 gives
			// only Item 2.
			Assert.Equal(new[] { "Item 2" }, names(Site.Client.GetAsync($"data?searchId={xml}&index=1&maxCount=1").Result));

			Assert.Equal(HttpStatusCode.BadRequest, Site.Client.GetAsync("data?searchId=0").Result.StatusCode);
			// An index sent without maxCount is expected to be refused with 400.
			Assert.Equal(HttpStatusCode.BadRequest, Site.Client.GetAsync($"data?searchId={xml}&index=1").Result.StatusCode);
			// For a search id no row has, the test asserts only that the request fails, not which
			// status it gets.
			Assert.False(Site.Client.GetAsync($"data?searchId={json + 1000}").Result.IsSuccessStatusCode);
		}

		[Fact]
		public void Query_XmlAndJsonFormsGiveTheSameQuery()
		{
			var xml = new PXmlQuery("<Query><Select Index=\"2\" MaxCount=\"5\"><Feature id=\"Name\"/><Feature id=\"Price\"/></Select><From id=\"Product\"/></Query>", InputType.Xml);
			var json = new PXmlQuery("{\"Query\":{\"Select\":{\"Index\":2,\"MaxCount\":5,\"Feature\":[{\"id\":\"Name\"},{\"id\":\"Price\"}]},\"From\":{\"id\":\"Product\"}}}", InputType.Json);
			foreach (PXmlQuery query in new[] { xml, json })
			{
				Assert.Equal("Product", query.From);
				Assert.Equal(new[] { 2, 5 }, new[] { query.Select.Index, query.Select.MaxCount.Value });
				Assert.Equal(new[] { "Name", "Price" }, query.Select.Features);
			}
		}

		/// <summary>
		/// An unclosed element, a wrong root, an extra top-level key and an empty From id must each
		/// throw.
		/// </summary>
		[Theory]
		[InlineData("<Query><From id=\"Product\">", InputType.Xml)]
		[InlineData("<Other><From id=\"Product\"/></Other>", InputType.Xml)]
		[InlineData("{\"Query\":{\"Select\":{}},\"Other\":1}", InputType.Json)]
		[InlineData("{\"Query\":{\"From\":{\"id\":\"\"}}}", InputType.Json)]
		public void Query_FaultyTextsThrow(string text, InputType inputType)
		{
			Assert.Throws<PDeveloperException>(() => new PXmlQuery(text, inputType));
		}
	}
}
