using System;
using System.Security.Claims;
using System.Security.Principal;
using Pims.Dal;
using Renraro.Data;

namespace Pims
{
	/// <summary>The session of one user: who it is and the data access for it.</summary>
	public interface ISesInfo
	{
		CommonUserInfo CommonUserInfo { get; }
		PDal DAL { get; }
	}

	/// <summary>The signed-in user.</summary>
	public class CommonUserInfo
	{
		public string UserId { get; set; }
		public string UserName { get; set; }
	}

	/// <summary>Builds sessions for the signed-in user or for a user that signs in with a password.</summary>
	public static class SesInfoFactory
	{
		/// <summary>The session of the identity a token was issued to; no identity gives no user info.</summary>
		public static ISesInfo CreateSesInfo(IRenraroConnectionStringSettings settings, IIdentity identity)
		{
			CommonUserInfo user = identity == null ? null : new CommonUserInfo
			{
				UserId = (identity as ClaimsIdentity)?.FindFirst(ClaimTypes.NameIdentifier)?.Value,
				UserName = identity.Name
			};
			return new SesInfo { CommonUserInfo = user, DAL = new PDal(settings.DatabaseConnectionString) };
		}

		/// <summary>Checks the password against the users table; a wrong one throws (401) or, if so asked, gives null.</summary>
		public static ISesInfo CreateSesInfoServiceUser(IRenraroConnectionStringSettings settings, string username, string password, bool throwOnFailure)
		{
			object userId = Db.Scalar(settings.DatabaseConnectionString, "SELECT id FROM users WHERE user_name = $1 AND password_hash = crypt($2, password_hash)", username, password);
			if (userId == null)
			{
				if (throwOnFailure)
				{
					throw new UnauthorizedAccessException("Invalid username or password");
				}
				return null;
			}
			return new SesInfo { CommonUserInfo = new CommonUserInfo { UserId = userId.ToString(), UserName = username }, DAL = new PDal(settings.DatabaseConnectionString) };
		}

		private class SesInfo : ISesInfo
		{
			public CommonUserInfo CommonUserInfo { get; set; }
			public PDal DAL { get; set; }
		}
	}

	/// <summary>The product.</summary>
	public static class APP
	{
		/// <summary>Product name and assembly version, e.g. "Renraro 1.0.0.0".</summary>
		public static string NamedVersion => "Renraro " + typeof(APP).Assembly.GetName().Version;
	}
}
