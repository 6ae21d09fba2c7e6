using System.Xml.Linq;

namespace Pims.Dal.ActionsQueue
{
	/// <summary>Where a queued action comes from.</summary>
	public enum ActionsQueueSource
	{
		ApiCall
	}

	/// <summary>The queue of actions that the application server runs later.</summary>
	public class ActionsExecutionQueueDb
	{
		private readonly string connectionString;

		public ActionsExecutionQueueDb(string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>Stores the action with its input and returns the new entry's id.</summary>
		public int CreateActionToExecute(ActionsQueueSource source, int sourceItemId, int actionId, string userName, XDocument input)
		{
			return (int)Db.Scalar(connectionString,
				"INSERT INTO actions_queue (source, source_item_id, action_id, user_name, input_xml) VALUES ($1, $2, $3, $4, $5) RETURNING id",
				source.ToString(), sourceItemId, actionId, userName, input?.ToString(SaveOptions.DisableFormatting));
		}
	}
}
