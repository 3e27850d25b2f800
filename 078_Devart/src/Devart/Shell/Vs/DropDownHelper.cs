/*
 * Supplies the editor's type and member navigation combos from the ICodeNavigationBarProvider
 * stored as user data on the view's text buffer. The constructor looks the provider up and
 * subscribes to its SynchRequired event. The handler moves to the UI thread through
 * ServiceManager.SyncInvoke and passes the caret position to the language service's OnCaretMoved.
 * OnSynchronizeDropdowns rebuilds both lists, and the Get overrides read the DropDownMember
 * entries back.
 */
using System;
using System.Collections;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Package;
using Devart.Shell;
using Devart.Shell.Repository;
using System.Drawing;
using Devart.Shell.LanguageService;

namespace Devart.Shell.Vs
{
	public class DropDownHelper : TypeAndMemberDropdownBars
	{
		ICodeNavigationBarProvider navObject;
		IVsTextView textView;
        Microsoft.VisualStudio.Package.LanguageService langService;

		public DropDownHelper(IVsTextView textView, Microsoft.VisualStudio.Package.LanguageService ls)
			: base(ls)
		{
			this.textView = textView;
			this.langService = ls;
			IVsTextLines buffer;
			textView.GetBuffer( out buffer );

			textView.GetBuffer(out buffer);
			ISource iSource = VsHelper.GetUserData(buffer, Constants.GuidSource) as ISource;
			if (iSource != null)
				navObject = iSource.CodeNavigationBarProvider;
			if (navObject != null)
				navObject.SynchRequired += new EventHandler(navObject_SynchRequired);
		}

		/// <summary>
		/// Without a provider the combo reports E_FAIL with empty outputs; otherwise entries show
		/// image, text and attributes, with images from the provider's image list.
		/// </summary>
		public override int GetComboAttributes(int combo, out uint entries, out uint entryType, out IntPtr iList)
		{
			entries = 0;
			entryType = 0;
			iList = IntPtr.Zero;
			if (navObject == null)
				return VSConstants.E_FAIL;

			entries = (uint)navObject.GetItems(combo).Count;
			entryType = (uint)DROPDOWNENTRYTYPE.ENTRY_IMAGE | (uint)DROPDOWNENTRYTYPE.ENTRY_TEXT | (uint)DROPDOWNENTRYTYPE.ENTRY_ATTR;
			iList = navObject.ImageList.Handle;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// A missing entry still returns S_OK with a default: plain attributes here, and image -1
		/// or null text in the next two methods.
		/// </summary>
		public override int GetEntryAttributes(int combo, int entry, out uint fontAttrs)
		{
			fontAttrs = 0;
			DropDownMember driver = GetMember(combo, entry);
			if (driver != null)
				fontAttrs = (uint)driver.FontAttr;
			return VSConstants.S_OK;
		}

		public override int GetEntryImage(int combo, int entry, out int imgIndex)
		{
			imgIndex = -1;
			DropDownMember driver = GetMember(combo, entry);
			if (driver != null)
				imgIndex = driver.Glyph;
			return VSConstants.S_OK;
		}

		public override int GetEntryText(int combo, int entry, out string text)
		{
			text = null;
			DropDownMember driver = GetMember(combo, entry);
			if (driver != null)
				text = driver.Label;
			return VSConstants.S_OK;
		}

		public override bool OnSynchronizeDropdowns(Microsoft.VisualStudio.Package.LanguageService languageService, IVsTextView textView, int line, int col, ArrayList dropDownTypes, ArrayList dropDownMembers, ref int selectedType, ref int selectedMember)
		{
			if (navObject == null)
				return false;

			// The provider's lock is held across synchronize, refill and selection reads; the
			// point is built as (column, line), matching FillList, which reads X as column and Y
			// as line.
			lock(navObject)
			{
				navObject.Synchronize( new Point(col, line) );
				FillList(0, dropDownTypes);
				FillList(1, dropDownMembers);
				selectedType = navObject.GetSelectedIndex(0);
				selectedMember = navObject.GetSelectedIndex(1);
			}
			// Returns true only when the provider reports a selected type.
			return selectedType >= 0;
		}

		public override int SetDropdownBar(IVsDropdownBar bar)
		{
			// A null bar disposes the provider and clears the references, so a later SynchRequired
			// finds textView null and does nothing.
			if (bar == null && navObject != null)
			{
				navObject.Dispose();
				navObject = null;
				textView = null;
				langService = null;
			}
		    return base.SetDropdownBar(bar);
		}

		private void FillList(int combo, ArrayList list)
		{
			list.Clear();
			IDeclarationList decs = navObject.GetItems(combo);
			for (int i = 0; i < decs.Count; i++)
			{
				string label = navObject.FormatItemText(combo, decs[i]);
				int icon = decs[i].ImageIndex;
				TextSpan span = new TextSpan();
				span.iStartLine = decs[i].Address.TextSpan.Start.Y;
				span.iStartIndex = decs[i].Address.TextSpan.Start.X;
				span.iEndLine = decs[i].Address.TextSpan.End.Y;
				span.iEndIndex = decs[i].Address.TextSpan.End.X;
				list.Add(new DropDownMember(label, span, icon,	DROPDOWNFONTATTR.FONTATTR_PLAIN));
			}
		}

		private void navObject_SynchRequired(object sender, EventArgs e)
		{
			// Off the UI thread, the same handler is re-posted asynchronously with its arguments,
			// and this call returns.
			if (ServiceManager.SyncInvoke.InvokeRequired)
			{
				ServiceManager.SyncInvoke.BeginInvoke(
				    new EventHandler(navObject_SynchRequired), 
				    new object[] { sender, e });
				return;
			}

			int row, col;

			if (textView != null && langService != null &&
				textView.GetCaretPos(out row, out col) == VSConstants.S_OK)
			{
				CodeWindowManager mgr = langService.GetCodeWindowManagerForView(textView);
				if (mgr != null)
					langService.OnCaretMoved(mgr, textView, row, col);
			}
		}
	}
}
