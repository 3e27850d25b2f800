/*
 * Task parameters carrying just the comparison pairs given at construction.
 */
using System.Collections.Generic;


namespace Tasks.Objects
{
	internal class ObjectTask : Tasks.Core.TaskBase
	{
		public ObjectTask(IEnumerable<ComparisonStates.ComparisonPair> objects)
		{
			SetObjects(objects);
		}
	}
}
