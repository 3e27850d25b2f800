/*
 * Customizes the bar customization panel used by BarCustomizationForm. The constructor first gives
 * the inherited controls fixed sizes, positions and English captions, then overwrites those
 * captions with ShellRes resource strings. It then adjusts the divider's z-order and widens the
 * commands list. CustomBarLocalizer creates one instance and hands it to the bars framework, which
 * can copy it through Clone.
 */
using System;
using DevExpress.Data;
using DevExpress.XtraBars;
using DevExpress.XtraBars.BarTabControl;
using DevExpress.XtraBars.Customization;
using DevExpress.XtraEditors;
using Devart.Shell.Common;
using Devart.Shell.UI;
using System.Windows.Forms;

namespace Devart.Shell.Studio
{
	public class BarCustomizationControl : CustomizationControl
	{
		public BarCustomizationControl()
		{
			// InitializeStrings must run after InitializeComponent, so the resource strings
			// replace the literal captions set there rather than being overwritten by them.
			InitializeComponent();
			InitializeStrings();

			// Moves the divider to the back of the z-order, so controls overlapping its area are
			// drawn over it.
			this.lbDivider3.SendToBack();

			// Widens the commands list by 36 pixels, for example from 200 to 236;
			// BarCustomizationForm grows the form by the same 36 pixels to make room.
			var width = this.lbCommands.Width + 36;
			this.lbCommands.Size = new System.Drawing.Size(width, this.lbCommands.Height);
		}

		public override CustomizationControl Clone()
		{
			// Builds a new instance of the runtime type, so a subclass is cloned as that subclass;
			// this needs a public parameterless constructor, and no state is copied, since the new
			// instance runs its own constructor.
			return Activator.CreateInstance(GetType()) as CustomizationControl;
		}

		/// <summary>
		/// Sets properties on controls the base class already holds, inside a
		/// SuspendLayout/ResumeLayout pair. ResumeLayout(false) applies the pending changes without
		/// forcing an immediate layout pass.
		/// </summary>
		void InitializeComponent()
		{
			this.tpToolbars.SuspendLayout();
			this.tpOptions.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tpCommands.SuspendLayout();
			this.pnlNBDlg.SuspendLayout();
			this.SuspendLayout();

			this.btClose.Size = new System.Drawing.Size(112, 24);
			this.btClose.Location = new System.Drawing.Point(252, 288);
			this.btClose.Text = "Close";
			this.lbDescCaption.AutoSize = true;
			this.lbDescCaption.Text = "Description";
			this.lbOptions_Other.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lbOptions_Other.Text = "Other";
			this.lbOptions_PCaption.AutoSize = true;
			this.lbOptions_PCaption.Location = new System.Drawing.Point(16, 8);
			this.lbOptions_PCaption.Text = "Personalized Menus and Toolbars";
			this.lbDivider3.Location = new System.Drawing.Point(8, 173);
			this.lbDivider3.Size = new System.Drawing.Size(333, 2);
			this.lbCategoriesCaption.Text = "Categories:";
			this.lbCommandsCaption.Text = "Commands:";
			this.lbToolbarCaption.Text = "Toolbars:";
			this.lbOptions_MenuAnimation.Text = "&Menu animations:";
			this.lbNBDlgCaption.Text = "&Toolbar Name:";
			this.cbOptions_showFullMenusAfterDelay.Size = new System.Drawing.Size(300, 20);
			this.cbOptions_showFullMenusAfterDelay.Properties.Caption = "&Show full menus after a short delay";
			this.btNewBar.Text = "&New";
			this.tpToolbars.Text = "Toolbars";
			this.btRenameBar.Text = "R&ename";
			this.btResetBar.Text = "&Reset";
			this.btDeleteBar.Text = "&Delete";
			this.tpOptions.Text = "Options";
			this.cbOptions_largeIcons.Properties.Caption = "&Large icons";
			this.cbOptions_ShowShortcutInTips.Properties.Caption = "Show s&hortcut keys in ScreenTips";
			this.cbOptions_showTips.Properties.Caption = "Show Screen&Tips on toolbars";
			this.btOptions_Reset.Text = "&Reset my usage data";
			this.cbOptionsShowFullMenus.Properties.Caption = "&Always show full menus";
			this.tpCommands.Text = "Commands";
			this.btNBDlgCancel.Text = "Cancel";
			this.btNBDlgOk.Text = "OK";

			this.tpToolbars.ResumeLayout(false);
			this.tpOptions.ResumeLayout(false);
			this.tabControl.ResumeLayout(false);
			this.tpCommands.ResumeLayout(false);
			this.pnlNBDlg.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Replaces each caption set in InitializeComponent with its localized resource string;
		/// check boxes take their text through Properties.Caption instead of Text.
		/// </summary>
		void InitializeStrings()
		{
			this.btClose.Text = ShellRes.BarCustomizationControl_btClose_Text;
			this.lbDescCaption.Text = ShellRes.BarCustomizationControl_lbDescCaption_Text;
			this.lbOptions_Other.Text = ShellRes.BarCustomizationControl_lbOptionsOther_Text;
			this.lbOptions_PCaption.Text = ShellRes.BarCustomizationControl_lbOptionsPCaption_Text;
			this.lbCategoriesCaption.Text = ShellRes.BarCustomizationControl_lbCategoriesCaption_Text;
			this.lbCommandsCaption.Text = ShellRes.BarCustomizationControl_lbCommandsCaption_Text;
			this.lbToolbarCaption.Text = ShellRes.BarCustomizationControl_lbToolbarCaption_Text;
			this.lbOptions_MenuAnimation.Text = ShellRes.BarCustomizationControl_lbOptionsMenuAnimation_Text;
			this.lbNBDlgCaption.Text = ShellRes.BarCustomizationControl_lbNBDlgCaption_Text;
			this.btNewBar.Text = ShellRes.BarCustomizationControl_btNewBar_Text;
			this.tpToolbars.Text = ShellRes.BarCustomizationControl_tpToolbars_Text;
			this.btRenameBar.Text = ShellRes.BarCustomizationControl_btRenameBar_Text;
			this.btResetBar.Text = ShellRes.BarCustomizationControl_btResetBar_Text;
			this.btDeleteBar.Text = ShellRes.BarCustomizationControl_btDeleteBar_Text;
			this.tpOptions.Text = ShellRes.BarCustomizationControl_tpOptions_Text;
			this.btOptions_Reset.Text = ShellRes.BarCustomizationControl_btOptionsReset_Text;
			this.tpCommands.Text = ShellRes.BarCustomizationControl_tpCommands_Text;
			this.btNBDlgCancel.Text = ShellRes.BarCustomizationControl_btNBDlgCancel_Text;
			this.btNBDlgOk.Text = ShellRes.BarCustomizationControl_btNBDlgOk_Text;
			this.cbOptions_showFullMenusAfterDelay.Properties.Caption = ShellRes.BarCustomizationControl_cbOptionsshowFullMenusAfterDelay_Properties_Caption;
			this.cbOptions_largeIcons.Properties.Caption = ShellRes.BarCustomizationControl_cbOptionslargeIcons_Properties_Caption;
			this.cbOptions_ShowShortcutInTips.Properties.Caption = ShellRes.BarCustomizationControl_cbOptionsShowShortcutInTips_Properties_Caption;
			this.cbOptions_showTips.Properties.Caption = ShellRes.BarCustomizationControl_cbOptionsshowTips_Properties_Caption;
			this.cbOptionsShowFullMenus.Properties.Caption = ShellRes.BarCustomizationControl_cbOptionsShowFullMenus_Properties_Caption;
		}
	}
}
