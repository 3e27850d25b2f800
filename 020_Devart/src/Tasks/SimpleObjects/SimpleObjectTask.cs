/*
 * Task parameters that store only the comparison pairs passed to the constructor.
 */
using System.Collections.Generic;


namespace Tasks.SimpleObjects
{
	internal class SimpleObjectTask : Tasks.Core.TaskBase
	{
		public SimpleObjectTask(IEnumerable<ComparisonStates.ComparisonPair> objects)
		{
			SetObjects(objects);
		}
	}
}
