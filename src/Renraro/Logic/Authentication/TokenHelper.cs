using System;
using System.Configuration;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using Pims;
using Renraro.Authentication;

namespace Renraro.Logic.Authentication
{
	/// <summary>Creates and validates the HMAC-signed JWTs of the API; the key is the appSetting "Jwt:Key".</summary>
	public class TokenHelper
	{
		private readonly string issuer;
		private readonly string audience;

		/// <summary>The session is the signing-in one, or null where a token is only validated.</summary>
		public TokenHelper(ISesInfo sesInfo, string issuer, string audience)
		{
			this.issuer = issuer;
			this.audience = audience;
		}

		private static SymmetricSecurityKey key => new SymmetricSecurityKey(Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["Jwt:Key"]));

		/// <summary>A token for the user, issued to the client, valid for the given hours.</summary>
		public RenraroJwtToken CreateToken(CommonUserInfo user, string clientId, int lifetimeInHours)
		{
			var claims = new[] { new Claim(ClaimTypes.NameIdentifier, user.UserId), new Claim(ClaimTypes.Name, user.UserName), new Claim("client_id", clientId) };
			var token = new JwtSecurityToken(issuer, audience, claims, DateTime.UtcNow, DateTime.UtcNow.AddHours(lifetimeInHours),
				new SigningCredentials(key, SecurityAlgorithms.HmacSha256));
			return new RenraroJwtToken { access_token = new JwtSecurityTokenHandler().WriteToken(token), token_type = "bearer", expires_in = lifetimeInHours * 3600 };
		}

		/// <summary>The token's principal, or null when the token is malformed, forged, expired or not ours.</summary>
		public ClaimsPrincipal ValidateToken(string token)
		{
			var parameters = new TokenValidationParameters { ValidIssuer = issuer, ValidAudience = audience, IssuerSigningKey = key };
			try
			{
				return new JwtSecurityTokenHandler().ValidateToken(token, parameters, out _);
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
