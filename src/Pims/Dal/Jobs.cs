using System;
using System.Linq;
using Renraro.Jobs;
using Renraro.Model;

namespace Pims.Dal
{
	/// <summary>The jobs table.</summary>
	public class Jobs
	{
		private readonly string connectionString;

		public Jobs(string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>Stores the job and returns its new id.</summary>
		public int Insert(Job job)
		{
			return (int)Db.Scalar(connectionString, "INSERT INTO jobs (job_type, status, user_id, parameters) VALUES ($1, $2, $3, $4) RETURNING id",
				job.JobType, job.Status.ToString(), job.UserId, job.Parameters);
		}

		/// <summary>The job, or null.</summary>
		public Job GetById(int id)
		{
			return Db.Query(connectionString, "SELECT id, status, job_type, user_id, parameters FROM jobs WHERE id = $1", id)
				.Select(r => new Job { Id = (int)r[0], Status = (JobStatus)Enum.Parse(typeof(JobStatus), (string)r[1]), JobType = (string)r[2], UserId = (string)r[3], Parameters = (string)r[4] })
				.FirstOrDefault();
		}
	}

	/// <summary>The operations of jobs, which the application server runs.</summary>
	public class JobOperations
	{
		private readonly string connectionString;

		public JobOperations(string connectionString)
		{
			this.connectionString = connectionString;
		}

		public void Insert(int jobId, string operation)
		{
			Db.Query(connectionString, "INSERT INTO job_operations (job_id, operation, status) VALUES ($1, $2, $3)", jobId, operation, JobStatus.Queued.ToString());
		}
	}

	/// <summary>Settings shared with the application server, among them its heartbeat.</summary>
	public class JobGlobalSettings
	{
		private readonly string connectionString;

		public JobGlobalSettings(string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>How long ago the setting was last written, or null if never.</summary>
		public TimeSpan? GetAge(string name)
		{
			return (TimeSpan?)Db.Scalar(connectionString, "SELECT now()::timestamp - updated FROM job_global_settings WHERE name = $1", name);
		}
	}
}
