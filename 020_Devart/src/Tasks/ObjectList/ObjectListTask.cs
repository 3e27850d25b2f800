/*
 * Task parameters holding only the comparison pairs supplied to the constructor.
 */
using System.Collections.Generic;


namespace Tasks.ObjectList
{
	internal class ObjectListTask : Tasks.Core.TaskBase
	{
		public ObjectListTask(IEnumerable<ComparisonStates.ComparisonPair> objects)
		{
			SetObjects(objects);
		}
	}
}
