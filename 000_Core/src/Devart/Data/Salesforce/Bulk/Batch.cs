// A batch of a bulk job as the Salesforce provider's connection and bulk readers keep it: its id, its job and its state as the bulk service last reported it (written from their calls).
namespace Devart.Data.Salesforce.Bulk
{
	using Devart.Data.Salesforce.Bulk.Api;

	internal sealed class Batch
	{
		private readonly BulkJob job;
		private string id;
		private BatchStateEnum state;
		private string stateMessage;
		private int recordCount;
		private int failedCount;

		internal Batch(BulkJob job)
		{
			this.job = job;
		}

		public BulkJob Job
		{
			get { return job; }
		}

		public string Id
		{
			get { return id; }
		}

		public string GetId()
		{
			return id;
		}

		/// <summary>
		/// The state in the readers' terms: ResultType's values follow BatchStateEnum's order (Queued, InProgress, Completed, Failed, NotProcessed).
		/// </summary>
		public ResultType GetState()
		{
			return (ResultType)(int)state;
		}

		public string GetStateMessage()
		{
			return stateMessage;
		}

		public int GetRecordCount()
		{
			return recordCount;
		}

		public int NumberRecordsFailed
		{
			get { return failedCount; }
		}

		internal void Update(BatchInfo info)
		{
			if (info == null)
				return;
			if (info.id != null)
				id = info.id;
			state = info.state;
			stateMessage = info.stateMessage;
			recordCount = info.numberRecordsProcessed;
			failedCount = info.numberRecordsFailed;
		}
	}
}
