/*
 * Task parameters carrying comparison pairs plus a caller-supplied result collection. The same
 * collection reference is kept, so items added through Result are visible to the caller.
 */
using System.Collections.Generic;
using Devart.SytaTor.Compare;


namespace Tasks.SchemaComparison
{
	internal class SchemaComparisonTask : Tasks.Core.TaskBase
	{
		private ICollection<ISchemaComparisonObject> comparisonResult;

		public SchemaComparisonTask(IEnumerable<ComparisonStates.ComparisonPair> objects, ICollection<ISchemaComparisonObject> result)
		{
			SetObjects(objects);
			Result = result;
		}

		public ICollection<ISchemaComparisonObject> Result
		{ get { return comparisonResult; } private set { comparisonResult = value; } }
	}
}
