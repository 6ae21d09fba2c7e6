/*
 * Issues JWT session tokens from a username and password, either through a GET with query
 * parameters or through an OAuth2-style POST with a body. Each action checks its own inputs, then
 * both share IssueToken, which builds a service-user session and returns the token in a no-store
 * OK result.
 */
using System.Web.Http;
using Renraro.Authentication;
using Renraro.Logic.Authentication;
using Pims;
using Pims.Web.APIServices;
using Pims.Web;

namespace Renraro.APIService.Controllers
{
	/// <summary>Controller that generates session tokens</summary>
	public class TokenController : BaseController
	{
		/// <summary>Issues a token</summary>
		/// <param name="username">The username</param>
		/// <param name="password">The password</param>
		/// <param name="shouldExpireIn">Defines how many days the returned session token should be valid</param>
		/// <returns>Session object and session token on success, error message on failure</returns>
		[AllowAnonymous]
		[HttpGet]
		[Route("token")]
		public IHttpActionResult Get([FromUri] string username, [FromUri] string password, [FromUri] int shouldExpireIn = 1)
		{
			const int minimumSessionTokenValidDays = 1;
			const int maximumSessionTokenValidDays = 3650;
			// shouldExpireIn counts days and must lie in 1 to 3650 inclusive; 0 or 3651 returns
			// 400 before any credential check.
			if (shouldExpireIn < minimumSessionTokenValidDays || shouldExpireIn > maximumSessionTokenValidDays) {
				return BadRequest($"Invalid parameter 'shouldExpireIn'. Input value must be between {minimumSessionTokenValidDays} and {maximumSessionTokenValidDays}!");
			}
			// For example, 7 days gives 168 hours; the maximum 3650 gives 87600, well inside int
			// range.
			int tokenLifetimeInHours = shouldExpireIn * 24;
			return IssueToken(username, password, tokenLifetimeInHours);
		}
		
		/// <summary>Issues a token</summary>
		/// <param name="credentials">The credentials</param>
		[AllowAnonymous]
		[HttpPost]
		[Route("oauth2/token")]
		public IHttpActionResult Post([FromBody] TokenCredentials credentials)
		{
			if (credentials == null)
			{
				return BadRequest("Credentials are incorrectly formatted.");
			}

			// The comparison ignores case, so "Password" passes; a null grant_type is unequal and
			// returns 400.
			if (string.Compare("password", credentials.grant_type, true) != 0)
			{
				return BadRequest("Invalid grant_type.");
			}
			// This route always uses a fixed 10-hour lifetime.
			return IssueToken(credentials.Username, credentials.Password, 10);
		}

		private IHttpActionResult IssueToken(string username, string password, int tokenLifetimeInHours)
		{
			// An empty password passes this check, and only a null password is rejected; the
			// username must be non-empty.
			if (string.IsNullOrEmpty(username) || password == null)
			{
				return BadRequest("Invalid credentials");
			}
			var sesInfo = SesInfoFactory.CreateSesInfoServiceUser(ConnectionStringSettings, username, password, true);
			var tokenHelper = new TokenHelper(sesInfo, "Renraro.APIService", "Renraro.APIService");
			var token = tokenHelper.CreateToken(sesInfo.CommonUserInfo, "Renraro.APIService", tokenLifetimeInHours);
			return new NoStoreOkResult<RenraroJwtToken>(token, this);
		}
	}
}
