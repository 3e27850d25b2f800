/*
 * Keeps a single search dialog shared by every PopupController, plus a WordListDialog state object
 * that outlives it. Show creates the dialog lazily and seeds it from that state. It then fills the
 * search text from the editor's selection, or falls back to editor.aoo(), and shows the dialog
 * modally or modelessly. When the dialog closes, OnDialogClosed copies its flags, pin setting and
 * both item lists back into the state and drops the dialog. The next Show therefore builds a fresh
 * dialog from the saved values.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Editor;
using VelneNo.Syntax;

namespace VelneNo.Editor.Dialogs;

internal partial class PopupController : b
{
	/// <summary>
	/// Static, so all controller instances share one dialog; it is null whenever no dialog exists,
	/// and OnDialogClosed resets it to null.
	/// </summary>
	private static o dialog = null;

	/// <summary>
	/// Survives between dialogs and holds the flags, pin setting and both item lists that a new
	/// dialog is seeded from.
	/// </summary>
	private static WordListDialog state = new WordListDialog();

	/// <summary>
	/// Owner used for modeless showing; when null, Show makes the dialog top-most instead.
	/// </summary>
	private static Form ownerForm;

	/// <summary>
	/// Kept here so a dialog created later in Show receives the last value set, even if it was set
	/// while no dialog existed.
	/// </summary>
	private static bool optionVisible = true;

	private static bool optionEnabled = true;

	/// <summary>
	/// Clears the target, then appends the source items in order; duplicates are kept as they are.
	/// </summary>
	private void CopyItems(IList source, IList target)
	{
		target.Clear();
		foreach (object item in source)
		{
			target.Add(item);
		}
	}

	/// <summary>
	/// Flips one bit of the stored flags, e.g. Flags 0101 with flag 0100 gives 0001, and with flag
	/// 0010 gives 0111.
	/// </summary>
	private void ToggleFlag(LineEndingKind flag)
	{
		if ((state.Flags & flag) == 0)
		{
			state.Flags = state.Flags | flag;
		}
		else
		{
			state.Flags = state.Flags & ~flag;
		}
	}

	/// <summary>
	/// Copies the closing dialog's values into state before dropping the reference, so the next
	/// dialog starts from them.
	/// </summary>
	private void OnDialogClosed(object sender, EventArgs e)
	{
		if (dialog != null)
		{
			state.Flags = dialog.j();
			state.Pinned = dialog.l();
			CopyItems(dialog.hcf.Items, state.TextItems);
			CopyItems(dialog.hcm.Items, state.MenuItems);
		}
		dialog = null;
	}

	/// <summary>
	/// Returns the modal result, or DialogResult.None right away when shown modelessly.
	/// </summary>
	public DialogResult Show(ISearchTextSource editor, bool modal, bool option)
	{
		string text = string.Empty;
		// A selection counts only if arc returns true and the text is not blank or whitespace.
		bool hasSelection = editor.arc(out text) && text.Trim() != string.Empty;
		bool singleLine = hasSelection && Line.a(text).Length <= 1;
		if (dialog == null)
		{
			dialog = new o();
			LineEndingKind flags = state.Flags;
			dialog.b(state.Pinned);
			// Bit f goes to the new dialog when there is a multi-line selection, or a single-line
			// one while bit k is clear; only the local copy changes, not state.Flags.
			if (hasSelection && (!singleLine || (state.Flags & LineEndingKind.k) == 0))
			{
				flags |= LineEndingKind.f;
			}
			else
			{
				flags &= ~LineEndingKind.f;
			}
			dialog.a(flags);
			// Re-applies the stored option settings now that a dialog exists to receive them.
			SetOptionVisible(optionVisible);
			SetOptionEnabled(optionEnabled);
			CopyItems(state.TextItems, dialog.hcf.Items);
			CopyItems(state.MenuItems, dialog.hcm.Items);
			dialog.Closed += OnDialogClosed;
		}
		dialog.ay.Enabled = hasSelection;
		if (hasSelection)
		{
			text = text.Trim();
			// Only a single-line selection with bit k set becomes the search text; any other
			// selection is discarded so the fallback below can run.
			if (singleLine && (state.Flags & LineEndingKind.k) != 0)
			{
				if (text != string.Empty)
				{
					dialog.hcf.Text = text;
				}
			}
			else
			{
				text = string.Empty;
			}
		}
		// With bit i set and no text taken from the selection, the trimmed result of editor.aoo()
		// is used; if that is empty, the text box is left as it was.
		if ((state.Flags & LineEndingKind.i) != 0 && text == string.Empty)
		{
			text = editor.aoo().Trim();
			if (text != string.Empty)
			{
				dialog.hcf.Text = text;
			}
		}
		dialog.a(editor);
		dialog.h();
		dialog.a(option);
		if (modal)
		{
			// The Closed handler nulls the dialog field during ShowDialog, so this local keeps the
			// form reachable for Dispose; hiding first matters because ShowDialog refuses an
			// already visible form.
			Form form = dialog;
			dialog.Visible = false;
			DialogResult dialogResult = dialog.ShowDialog();
			form.Dispose();
			return dialogResult;
		}
		// Modeless: with no owner the dialog is made top-most so it stays above other windows;
		// otherwise it is owned instead.
		if (ownerForm == null)
		{
			dialog.TopMost = true;
			dialog.Owner = null;
		}
		else
		{
			dialog.TopMost = false;
			dialog.Owner = ownerForm;
		}
		dialog.Show();
		return DialogResult.None;
	}

	public void DetachSource(ISearchTextSource editor)
	{
		// Only passes null to dialog.a when dialog.i() returns this same editor, so detaching
		// another editor leaves the dialog alone.
		if (dialog != null && dialog.i() == editor)
		{
			dialog.a(null);
		}
	}

	public void Hide()
	{
		if (dialog != null)
		{
			dialog.Close();
		}
	}

	public void PositionNear(Rectangle area)
	{
		if (dialog != null)
		{
			Rectangle overlap = area;
			overlap.Intersect(dialog.Bounds);
			// The dialog moves only when it overlaps the area. It goes below (or right of) the
			// area if it fits, else above (or left), not past 0. E.g. area.Bottom 700, height 200,
			// working height 800: 900 is not under 800, so Top becomes area.Top minus 200.
			if (!overlap.IsEmpty)
			{
				if (area.Bottom + dialog.Height < SystemInformation.WorkingArea.Height)
				{
					dialog.Top = area.Bottom;
				}
				else
				{
					dialog.Top = Math.Max(area.Top - dialog.Height, 0);
				}
				if (area.Right + dialog.Width < SystemInformation.WorkingArea.Width)
				{
					dialog.Left = area.Right;
				}
				else
				{
					dialog.Left = Math.Max(area.Left - dialog.Width, 0);
				}
			}
		}
	}

	public void ToggleCaseSensitive()
	{
		// Works with or without a dialog; the flipped bit reaches the next dialog through
		// state.Flags, while an open dialog has its check box inverted to match.
		ToggleFlag(LineEndingKind.h);
		if (dialog != null)
		{
			dialog.y.Checked = !dialog.y.Checked;
		}
	}

	public void ToggleWholeWord()
	{
		ToggleFlag(LineEndingKind.b);
		if (dialog != null)
		{
			dialog.aa.Checked = !dialog.aa.Checked;
		}
	}

	public void ToggleRegex()
	{
		ToggleFlag(LineEndingKind.d);
		if (dialog != null)
		{
			dialog.ae.Checked = !dialog.ae.Checked;
		}
	}

	public void SetOptionEnabled(bool value)
	{
		optionEnabled = value;
		if (dialog != null)
		{
			// Applied to the same ae control that ToggleRegex checks.
			dialog.ae.Enabled = value;
		}
	}

	public void SetOptionVisible(bool value)
	{
		optionVisible = value;
		if (dialog != null)
		{
			dialog.ae.Visible = value;
		}
	}

	public void ToggleHighlight()
	{
		ToggleFlag(LineEndingKind.e);
		if (dialog != null)
		{
			dialog.x.Checked = !dialog.x.Checked;
		}
	}

	public void ToggleWrap()
	{
		ToggleFlag(LineEndingKind.j);
		if (dialog != null)
		{
			dialog.ag.Checked = !dialog.ag.Checked;
		}
	}

	public void ToggleCompact()
	{
		ToggleFlag(LineEndingKind.c);
		if (dialog != null)
		{
			dialog.z.Checked = !dialog.z.Checked;
		}
	}

	public bool IsShown
	{
		get
		{
			// False when no dialog exists; the setter does nothing in that case.
			if (dialog != null)
			{
				return dialog.Visible;
			}
			return false;
		}
		set
		{
			if (dialog != null)
			{
				dialog.Visible = value;
			}
		}
	}

	public Form OwnerForm
	{
		get
		{
			// With a dialog, reports its actual owner rather than the stored field.
			if (dialog == null)
			{
				return ownerForm;
			}
			return dialog.Owner;
		}
		set
		{
			ownerForm = value;
			if (dialog != null)
			{
				dialog.Owner = value;
			}
		}
	}

	public WordListDialog State
	{
		get
		{
			// Returns the shared static state, the same object for every instance.
			return state;
		}
	}
}
