using System;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Specifies the position of a document in the diff editor.
	/// </summary>
	public enum UnitIndex
	{
		/// <summary>
		/// None is the "no unit" result from GetUnitIndex and is not a real document position.
		/// </summary>
		None = 0,
		First,
		Second,
		Third,
		Fourth
    }

	/// <summary>
	/// Specifies the smart collapse behavior.
	/// </summary>
	public enum SmartCollapseBehavior
	{
		Auto,
		Expand,
		Collapse,
		Update = Auto,
	}

	/// <summary>
	/// Low values 0 to 3 are a mutually exclusive operation. Selection (16) is a flag combined with
	/// one of them, so test the operation with a mask rather than with HasFlag.
	/// </summary>
	[Flags]
	public enum SyncMode
	{
		Replace = 0,
		Remove = 1,
		InsertBefore = 2,
		InsertAfter = 3,
		Selection = 16,
		None = Replace,
		MergeFocus = 32
	}
}
