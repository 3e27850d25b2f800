/*
 * Task parameters pairing comparison pairs with a name; both are fixed at construction, since
 * SetName is private.
 */
using System.Collections.Generic;


namespace Tasks.Named
{
	internal class NamedObjectTask : Tasks.Core.TaskBase
	{
		private string name;

		public NamedObjectTask(IEnumerable<ComparisonStates.ComparisonPair> objects, string name)
		{
			SetObjects(objects);
			SetName(name);
		}

		public string GetName()
		{
			return name;
		}

		private void SetName(string value)
		{
			name = value;
		}
	}
}
