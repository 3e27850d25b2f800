using System;

namespace Devart.LinqInsight
{
	/// <summary>
	/// Reads values of the program being debugged, for the parameters of a query.
	/// </summary>
	public interface IDebuggerIntegration
	{
		bool Enabled { get; }

		bool TryEvaluateExpression(string expression, Type type, out object value);
	}
}
