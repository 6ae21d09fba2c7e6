/*
 * Holds the shared HTTP clients and database settings for all tests. The Client field signs in
 * when the class is first used. It writes the test user into the users table with a bcrypt hash
 * and then asks the token route for a bearer token.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using Pims.Dal;

namespace Renraro.APIService.Tests
{
	/// <summary>The site that start.sh started, its database, and a signed-in test user.</summary>
	public static class Site
	{
		public const string ConnectionString = "Host=localhost;Username=renraro;Password=renraro;Database=renraro";
		public const string UserName = "test-user";
		public const string Password = "test-password";

		/// <summary>
		/// Must stay declared before Client: static initializers run in text order, and signedIn
		/// calls Token, which uses Anonymous.
		/// </summary>
		public static readonly HttpClient Anonymous = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };
		public static readonly HttpClient Client = signedIn();

		private static HttpClient signedIn()
		{
			// pgcrypto's crypt with a 'bf' salt stores a bcrypt hash. ON CONFLICT resets the hash,
			// so later runs against the same database can still sign in.
			Db.Query(ConnectionString, "INSERT INTO users (user_name, password_hash) VALUES ($1, crypt($2, gen_salt('bf'))) ON CONFLICT (user_name) DO UPDATE SET password_hash = EXCLUDED.password_hash", UserName, Password);
			var client = new HttpClient { BaseAddress = Anonymous.BaseAddress };
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token(UserName, Password));
			return client;
		}

		public static string Token(string userName, string password)
		{
			string body = Anonymous.GetStringAsync($"token?username={userName}&password={password}").Result;
			return (string)JObject.Parse(body)["access_token"];
		}

		public static HttpResponseMessage Send(HttpClient client, HttpMethod method, string path, string json = null)
		{
			var request = new HttpRequestMessage(method, path);
			// A null body sends no content at all. An empty string still sends an empty JSON body,
			// which the tests use to post empty requests.
			if (json != null)
			{
				request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
			}
			return client.SendAsync(request).Result;
		}

		/// <summary>
		/// Blocks on .Result, like the other helpers, so tests stay synchronous.
		/// </summary>
		public static string Body(this HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;
	}
}
