// A bulk job of the Salesforce provider as its connection keeps it: the job's id and object, and its state as the bulk service last reported it (written from SalesforceConnection's calls).
namespace Devart.Data.Salesforce.Bulk
{
	using Devart.Data.Salesforce.Bulk.Api;

	internal sealed class BulkJob
	{
		private readonly string objectName;
		private string id;
		private JobStateEnum state;
		private BulkAction operation;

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

		/// <summary>The job's operation as the service reported it (BulkAction follows OperationEnum's order).</summary>
		public BulkAction Operation
		{
			get { return operation; }
		}

		internal static OperationEnum MapOperation(BulkAction action)
		{
			return (OperationEnum)(int)action;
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
			if (info.operationSpecified)
				operation = (BulkAction)(int)info.operation;
		}
	}
}
