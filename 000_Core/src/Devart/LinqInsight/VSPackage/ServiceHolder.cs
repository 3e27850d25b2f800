using System;

namespace Devart.LinqInsight.VSPackage
{
	/// <summary>
	/// Makes a value, such as a tool window pane, the first time it is asked for, and keeps it.
	/// </summary>
	internal sealed class ServiceHolder<T> where T : class
	{
		private readonly Func<T> create;
		private T value;

		internal ServiceHolder(Func<T> create)
		{
			this.create = create;
		}

		internal T XRuTlkKnEx()
		{
			return value ?? (value = create());
		}
	}
}
