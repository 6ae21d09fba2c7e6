namespace Pims.Dal
{
	/// <summary>The data access of a session.</summary>
	public class PDal
	{
		public PDal(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string ConnectionString { get; }
	}
}
