namespace Pims.Web.APIServices
{
	/// <summary>The body of an OAuth 2 password grant.</summary>
	public class TokenCredentials
	{
		public string grant_type { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
	}
}
