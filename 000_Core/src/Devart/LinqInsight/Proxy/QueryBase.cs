using System.Collections.Generic;

namespace Devart.LinqInsight.Proxy
{
	/// <summary>
	/// Base of the class that a query is compiled into: it reads the parameters and answers the
	/// query's value.
	/// </summary>
	public abstract class QueryBase
	{
		public abstract object Execute(IDictionary<string, object> parameters);
	}
}
