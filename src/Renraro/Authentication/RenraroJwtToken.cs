namespace Renraro.Authentication
{
	/// <summary>An issued token, as OAuth 2 names its fields.</summary>
	public class RenraroJwtToken
	{
		public string access_token { get; set; }
		public string token_type { get; set; }
		/// <summary>Seconds until the token expires.</summary>
		public int expires_in { get; set; }
	}
}
