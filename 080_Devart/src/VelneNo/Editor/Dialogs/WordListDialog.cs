/*
 * Holds the flags, pin setting and two item lists that PopupController keeps between showings of
 * its dialog. Through StateSerializer these values are saved and loaded as a WordListOptions
 * object.
 */
using System.Collections;
using VelneNo.Editor;

namespace VelneNo.Editor.Dialogs;

internal class WordListDialog : StateSerializer
{
	private ArrayList textItems;

	private ArrayList menuItems;

	private LineEndingKind flags;

	private bool pinned;

	public WordListDialog()
	{
		textItems = new ArrayList();
		menuItems = new ArrayList();
		// Flags start from Defaults.DefaultLineFlags, pinned starts false and both lists start
		// empty.
		flags = Defaults.DefaultLineFlags;
	}

	private void CopyList(ArrayList source, ArrayList target)
	{
		target.Clear();
		foreach (object item in source)
		{
			target.Add(item);
		}
	}

	/// <summary>
	/// Copies both lists and the flags, but not the pinned setting; a source of any other type is
	/// ignored.
	/// </summary>
	public override void CopyFrom(e source)
	{
		if (source is WordListDialog)
		{
			WordListDialog other = (WordListDialog)source;
			CopyList(other.textItems, textItems);
			CopyList(other.menuItems, menuItems);
			flags = other.flags;
		}
	}

	public override System.Type GetStateType()
	{
		return typeof(WordListOptions);
	}

	public LineEndingKind Flags
	{
		get
		{
			return flags;
		}
		set
		{
			flags = value;
		}
	}

	public bool Pinned
	{
		get
		{
			return pinned;
		}
		set
		{
			pinned = value;
		}
	}

	/// <summary>
	/// Returns the live list; PopupController clears and refills it in place.
	/// </summary>
	public IList TextItems
	{
		get
		{
			return textItems;
		}
	}

	public IList MenuItems
	{
		get
		{
			return menuItems;
		}
	}

	/// <summary>
	/// The XML payload is a WordListOptions built from this object; SetStateObject casts the read
	/// object back and hands this object to it.
	/// </summary>
	public override object GetStateObject()
	{
		return new WordListOptions(this);
	}

	public override void SetStateObject(object state)
	{
		((WordListOptions)state).AttachDialog(this);
	}
}
