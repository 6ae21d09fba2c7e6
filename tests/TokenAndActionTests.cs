/*
 * Tests token issuing, bearer checks and action queuing against the running site, plus one
 * in-process check of WebApiConfig.Register. Token requests go through the anonymous client.
 * Protected routes go through the signed-in client from Site, whose user name must then appear in
 * queued action rows. The queue test reads the actions_queue table directly to see how the JSON
 * input was stored.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using ImageMagick;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Pims.Dal;
using Renraro.Web.Handlers;
using Xunit;

namespace Renraro.APIService.Tests
{
	public class TokenAndActionTests
	{
		[Fact]
		public void TokenGet_GivesNoStoreToken_AndRefusesBadLifetimeAndWrongPassword()
		{
			HttpResponseMessage ok = Site.Anonymous.GetAsync($"token?username={Site.UserName}&password={Site.Password}&shouldExpireIn=2").Result;
			Assert.Equal(HttpStatusCode.OK, ok.StatusCode);
			Assert.True(ok.Headers.CacheControl.NoStore);
			// A shouldExpireIn of 2 gives an expires_in of 48 * 3600 = 172800 seconds, so the
			// parameter counts days.
			Assert.Equal(48 * 3600, (int)JObject.Parse(ok.Body())["expires_in"]);

			// A zero lifetime is refused with a 400 that names the parameter, rather than giving a
			// token that is already expired.
			HttpResponseMessage zero = Site.Anonymous.GetAsync($"token?username={Site.UserName}&password={Site.Password}&shouldExpireIn=0").Result;
			Assert.Equal(HttpStatusCode.BadRequest, zero.StatusCode);
			Assert.Contains("Invalid parameter 'shouldExpireIn'", zero.Body());

			Assert.Equal(HttpStatusCode.Unauthorized, Site.Anonymous.GetAsync($"token?username={Site.UserName}&password=wrong").Result.StatusCode);
		}

		[Fact]
		public void TokenPost_TakesOnlyThePasswordGrant()
		{
			// The doubled braces in the interpolated string produce literal JSON braces.
			HttpResponseMessage ok = Site.Send(Site.Anonymous, HttpMethod.Post, "oauth2/token", $"{{\"grant_type\":\"password\",\"username\":\"{Site.UserName}\",\"password\":\"{Site.Password}\"}}");
			Assert.Equal("bearer", (string)JObject.Parse(ok.Body())["token_type"]);
			HttpResponseMessage other = Site.Send(Site.Anonymous, HttpMethod.Post, "oauth2/token", $"{{\"grant_type\":\"client_credentials\",\"username\":\"{Site.UserName}\"}}");
			Assert.Equal(HttpStatusCode.BadRequest, other.StatusCode);
			// An empty body must also give a 400, not a server error.
			Assert.Equal(HttpStatusCode.BadRequest, Site.Send(Site.Anonymous, HttpMethod.Post, "oauth2/token", "").StatusCode);
		}

		[Fact]
		public void GetVersion_NeedsAValidToken()
		{
			Assert.StartsWith("Renraro ", (string)JObject.Parse(Site.Client.GetStringAsync("get-version").Result)["pimsVersion"]);
			Assert.Equal(HttpStatusCode.Unauthorized, Site.Anonymous.GetAsync("get-version").Result.StatusCode);

			string token = Site.Token(Site.UserName, Site.Password);
			var forged = new HttpRequestMessage(HttpMethod.Get, "get-version");
			// Replacing the last two characters breaks the token's signature part, so the site
			// must refuse it even though the rest still parses.
			forged.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token.Substring(0, token.Length - 2) + "xx");
			Assert.Equal(HttpStatusCode.Unauthorized, Site.Anonymous.SendAsync(forged).Result.StatusCode);
		}

		[Fact]
		public void ExecuteAction_QueuesTheInputAsXmlForTheUser()
		{
			int first = (int)JObject.Parse(Site.Send(Site.Client, HttpMethod.Post, "execute-action/7", "{\"Input\":{\"Sku\":\"A1\"}}").Body())["actionQueueId"];
			object[] row = Db.Query(Site.ConnectionString, "SELECT source, action_id, user_name, input_xml FROM actions_queue WHERE id = $1", first).Single();
			// The JSON input object comes back as XML with one element per property, and user_name
			// comes from the token, not from the request.
			Assert.Equal(new object[] { "ApiCall", 7, Site.UserName, "<Input><Sku>A1</Sku></Input>" }, row);

			int second = (int)JObject.Parse(Site.Send(Site.Client, HttpMethod.Post, "execute-action/7", "").Body())["actionQueueId"];
			// This expects queue ids to rise by one, so nothing else may insert into actions_queue
			// between the two posts.
			Assert.Equal(first + 1, second);
			// An empty body still queues the action, with a null input_xml.
			Assert.Null(Db.Scalar(Site.ConnectionString, "SELECT input_xml FROM actions_queue WHERE id = $1", second));
		}

		[Fact]
		public void Register_SetsRoutesJsonFilterAndImageTimeLimit()
		{
			var config = new HttpConfiguration();
			// Runs Register on a fresh configuration in this process, apart from the running site.
			WebApiConfig.Register(config);
			Assert.IsType<CamelCasePropertyNamesContractResolver>(config.Formatters.JsonFormatter.SerializerSettings.ContractResolver);
			Assert.Contains(config.Filters, f => f.Instance is ExceptionHandler);
			// No appSetting in the test process: the five-minute default.
			Assert.Equal(300UL, ResourceLimits.Time);
		}
	}
}
