/*
 * The render event delegate, plus enums shared by the compare views.
 */
using System;

namespace Devart.Shell.TextCompare
{
	public delegate void RenderEventHandler(object sender, RenderEventArgs e);

	public enum SmartCollapseBehavior
	{
		Auto,
		Expand,
		Collapse
	}
	public enum MergeButtonState
	{
		Disabled,
		Normal,
		Pressed
	}
	public enum UnitIndex
	{
		None,
		First,
		Second,
		Third,
		Fourth
	}

	/// <summary>
	/// Only Selection (0x10) is a separate bit; the other four values run from 0 to 3.
	/// </summary>
	[Flags]
	public enum SyncMode
	{
		Replace,
		Remove,
		InsertBefore,
		InsertAfter,
		Selection = 0x10
	}

}
