using System;

namespace Devart.LinqInsight.Implementation
{
	/// <summary>
	/// A value that the query reads from outside it, passed to the query when it runs.
	/// </summary>
	public sealed class QueryParameter
	{
		public QueryParameter(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
		public Type Type { get; set; }
		public object Value { get; set; }
	}
}
