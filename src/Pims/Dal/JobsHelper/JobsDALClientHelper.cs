using System;
using Renraro.Jobs;
using Renraro.Model;

namespace Pims.Dal.JobsHelper
{
	/// <summary>Jobs as the clients of the application server see them.</summary>
	public static class JobsDALClientHelper
	{
		/// <summary>The application server counts as running while its heartbeat is younger than this.</summary>
		public static readonly TimeSpan HeartbeatTimeout = TimeSpan.FromSeconds(30);

		/// <summary>Stores the job with one operation and queues it; the job gets its id.</summary>
		public static void CreateAndPersistJobAndJobOperation(Job job, Jobs jobs, JobOperations jobOperations, string userId, ISesInfo sesInfo)
		{
			job.Status = JobStatus.Queued;
			job.Id = jobs.Insert(job);
			jobOperations.Insert(job.Id.Value, job.JobType);
		}

		public static Job GetJobById(Jobs jobs, int jobId)
		{
			return jobs.GetById(jobId) ?? throw new JobWithIdNotFoundException(jobId);
		}

		/// <summary>Whether the application server has written a recent heartbeat.</summary>
		public static ApplicationServerStatus GetStatus(JobGlobalSettings globalSettings, Jobs jobs, string userId)
		{
			return new ApplicationServerStatus { IsAlive = globalSettings.GetAge("ApplicationServerHeartbeat") < HeartbeatTimeout };
		}
	}

	public class ApplicationServerStatus
	{
		public bool IsAlive { get; set; }
	}

	public class JobWithIdNotFoundException : Exception
	{
		public JobWithIdNotFoundException(int jobId) : base($"No job with id {jobId}")
		{
		}
	}
}
