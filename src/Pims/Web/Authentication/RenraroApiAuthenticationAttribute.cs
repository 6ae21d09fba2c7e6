/*
 * A Web API authentication filter that turns a Bearer token into the request principal.
 * AuthenticateAsync validates the token and either sets the principal or sets a 401 result
 * carrying a Bearer challenge. ChallengeAsync adds nothing, so that error result is the only
 * challenge sent.
 */
using System;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Filters;
using System.Web.Http.Results;
using Renraro.Logic.Authentication;

namespace Pims.Web.Authentication
{
	/// <summary>
	/// Runs the action as the user of the "Authorization: Bearer" token. No token, or a bad or
	/// expired one, gives 401.
	/// </summary>
	public class RenraroApiAuthenticationAttribute : Attribute, IAuthenticationFilter
	{
		public bool AllowMultiple => false;

		public Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
		{
			AuthenticationHeaderValue authorization = context.Request.Headers.Authorization;
			// The scheme comparison is case-sensitive, so a scheme written as "bearer" in lower
			// case counts as no token and gives 401.
			var principal = authorization?.Scheme == "Bearer" && authorization.Parameter != null
				? new TokenHelper(null, "Renraro.APIService", "Renraro.APIService").ValidateToken(authorization.Parameter)
				: null;
			if (principal == null)
			{
				// The Bearer value becomes the WWW-Authenticate header of the 401 response.
				context.ErrorResult = new UnauthorizedResult(new[] { new AuthenticationHeaderValue("Bearer") }, context.Request);
			}
			else
			{
				context.Principal = principal;
			}
			return Task.FromResult(0);
		}

		public Task ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
		{
			return Task.FromResult(0);
		}
	}
}
