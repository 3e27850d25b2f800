/*
 * Internal command-bar contract on top of ICommandBar: it exposes the DevExpress BarManager, link
 * persistence and item links, and gets or invokes a control's command status. It also creates and
 * refreshes controls and reports clicks and popups.
 */
using System;
using System.Windows.Forms;

using DevExpress.Data;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;

using Devart.Shell.Controls;

namespace Devart.Shell {
	/// <summary>
	/// [For internal use only]
	/// </summary>
	internal interface IInternalCommandBar : ICommandBar {
		BarManager BarManager { get; }
		LinksInfo LinksPersistInfo { get; }
		BarItemLinkCollection BarItemLinks { get; }
		object NativeItem { get; }

		CommandStatus UpdateCommand(ICommandBarControl control);
		CommandStatus InvokeCommand(ICommandBarControl control);

		void CreateControls();
		void UpdateControls();

		void OnItemClicked(IInternalBarControl control);
		void OnBeforePopup(ref bool cancelPopup);

		event EventHandler ItemClicked;
	}
}
