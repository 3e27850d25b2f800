/*
 * Collects items, can be cleared, raises Changed events, and accepts a waitable.
 */
using Devart.Shell;
using System;

namespace EjVq
{
	internal interface IItemCollector
	{
		event EventHandler<rJ2Y> Changed;

		void Add(aJaa item);

		void Clear();

		void SetWaitable(IWaitable waitable);
	}
}
