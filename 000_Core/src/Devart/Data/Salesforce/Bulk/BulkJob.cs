// A bulk job of the Salesforce provider as its connection keeps it: the job's id and object, and its state as the bulk service last reported it (written from SalesforceConnection's calls).
namespace Devart.Data.Salesforce.Bulk
{
	using Devart.Data.Salesforce.Bulk.Api;

	internal sealed class BulkJob
	{
		private readonly string objectName;
		private string id;
		private JobStateEnum state;

		internal BulkJob(string objectName)
		{
			this.objectName = objectName;
		}

		public string Id
		{
			get { return id; }
		}

		public string ObjectName
		{
			get { return objectName; }
		}

		/// <summary>
		/// Takes the id and state from the job description the service answered with.
		/// </summary>
		internal void Update(JobInfo info)
		{
			if (info == null)
				return;
			if (info.id != null)
				id = info.id;
			if (info.stateSpecified)
				state = info.state;
		}
	}
}
