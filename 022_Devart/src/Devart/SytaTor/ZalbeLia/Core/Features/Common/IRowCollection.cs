/*
 * Row collection contract: add rows, clear them, raise Changed, and take a waitable.
 */
using System;
using Devart.Shell;
using oG1w;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common
{
	internal interface IRowCollection
	{
		event EventHandler<XD37> Changed;

		void Add(SDG4 row);

		void Clear();

		void SetWaitable(IWaitable waitable);
	}
}
