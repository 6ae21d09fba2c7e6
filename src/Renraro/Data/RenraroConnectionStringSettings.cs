using System.Configuration;

namespace Renraro.Data
{
	/// <summary>Where the database is reached.</summary>
	public interface IRenraroConnectionStringSettings
	{
		string DatabaseConnectionString { get; }
	}

	/// <summary>Reads the connection string "Renraro" from Web.config.</summary>
	public class RenraroConnectionStringSettings : IRenraroConnectionStringSettings
	{
		public string DatabaseConnectionString => ConfigurationManager.ConnectionStrings["Renraro"].ConnectionString;
	}
}
