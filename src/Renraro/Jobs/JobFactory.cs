using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Renraro.Model;
using Renraro.Model.ImporterStandardItems;

namespace Renraro.Jobs
{
	/// <summary>A job for the application server: its kind, state, user and parameters (JSON).</summary>
	public class Job
	{
		public int? Id { get; set; }
		public JobStatus Status { get; set; }
		public string JobType { get; set; }
		public string UserId { get; set; }
		public string Parameters { get; set; }
	}

	public static class JobFactory
	{
		/// <summary>A new import job carrying the file ids and the settings.</summary>
		public static Job CreateRenraroStandardItemsImportJob(string userId, Guid importFileGuid, Guid? assetFileGuid, IImportStandardItemsSettings settings)
		{
			return new Job
			{
				Status = JobStatus.Created,
				JobType = "StandardItemsImport",
				UserId = userId,
				Parameters = JsonConvert.SerializeObject(new { importFileGuid, assetFileGuid, settings }, new StringEnumConverter())
			};
		}
	}
}
