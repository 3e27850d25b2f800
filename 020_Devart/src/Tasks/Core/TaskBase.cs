/*
 * Base for task parameter types that carry a sequence of comparison pairs; subclasses assign it
 * through SetObjects and callers read it with GetObjects.
 */
using System.Collections.Generic;


namespace Tasks.Core
{ 
	internal abstract class TaskBase : ActionParameters
	{
		private IEnumerable<ComparisonStates.ComparisonPair> objects;

		protected TaskBase()
		{
		}

		public IEnumerable<ComparisonStates.ComparisonPair> GetObjects()
		{
			return objects;
		}

		protected void SetObjects(IEnumerable<ComparisonStates.ComparisonPair> value)
		{
			objects = value;
		}
	}
}
