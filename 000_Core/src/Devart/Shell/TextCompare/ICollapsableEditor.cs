using System;
using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>An editor with collapsable regions (outlining) that the compare units follow.</summary>
	public interface ICollapsableEditor
	{
		IList<ICollapsableRegion> GetCollapsableRegions();

		bool IsRegionScanCompleted { get; }

		event EventHandler AfterCollapseChanged;

		event EventHandler RegionScanCompleted;
	}
}
