/*
 * Extends a command bar control with the DevExpress bar item and link behind it, its creation
 * state, grouping and the steps for refreshing its state.
 */
using System;
using DevExpress.XtraBars;

namespace Devart.Shell
{
	internal interface IBarLinkControl : ICommandBarControl
	{
		bool CanUpdate { get; }
		bool IsCreated { get; }
		LinkPersistInfo LinkPersistInfo { get; set; }
		BarItemLink BarItemLink { get; set; }
		BarItem BarItem { get; }
		CommandBarBase ParentBar { get; }
		void SetBeginGroup (bool value);
		void PrepareForUpdate ();
		void UpdateState (bool byDefault);

		event EventHandler BarItemCreated;
	}
}
