using Renraro.Lib.Exceptions;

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

		public Specs Specs => new Specs(ConnectionString);

		public Binaries Binaries => new Binaries(ConnectionString);
	}

	/// <summary>The data of items of special features, such as saved searches.</summary>
	public class Specs
	{
		private readonly string connectionString;

		public Specs(string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>The query text (JSON or XML) stored for the search item.</summary>
		public string GetQueryFromSearchFeatureData(int searchItemId)
		{
			return (string)Db.Scalar(connectionString, "SELECT query FROM search_queries WHERE search_item_id = $1", searchItemId)
				?? throw new NotFoundException($"No saved search with id {searchItemId}");
		}
	}

	/// <summary>How a query is checked before it runs.</summary>
	public enum SecurityHandling
	{
		/// <summary>Only the query form of the API is run, and its values only as parameters.</summary>
		Secure
	}
}
