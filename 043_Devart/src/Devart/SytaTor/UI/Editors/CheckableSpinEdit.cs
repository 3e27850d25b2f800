/*
 * Hosts a check box, an integer spin editor and a trailing label in a flow panel, and keeps them
 * in step with an EditValue of type CheckableSpinEditValue, which pairs a check state with a
 * number. Assigning EditValue pushes both parts into the children through ShowValue. User edits in
 * either child come back through value_Changed, which rebuilds the value and sets IsModified.
 * Mouse and key input reaching the host is forwarded to the check box, F2 moves focus to the spin
 * editor, and Escape restores OldEditValue.
 */
using System;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.Shell.Controls;
using System.Windows.Forms;
using DevExpress.XtraEditors.Registrator;
using Devart.Shell;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraTreeList;
using Devart.Windows.Forms.XtraEditors;

namespace Devart.SytaTor.UI.Editors
{
	public class CheckableSpinEdit : BaseEdit
	{
		private readonly DCheckEdit chkEnabled;
		private readonly DSpinEdit edValue;
		private readonly DLabelControl lbText;

		/// <summary>
		/// This is a nesting counter. ShowValue and SetOldValue raise it around their own writes,
		/// and value_Changed and value_Changing ignore events while it is above zero, so those
		/// writes are not taken as user edits.
		/// </summary>
		private int fUpdateLock = 0;

		public CheckableSpinEdit() : base()
		{
			Devart.Windows.Forms.DFlowLayoutPanel flpContents = new DFlowLayoutPanel();
			flpContents.Name = "flpContents";
			flpContents.WrapContents = false;
			flpContents.SuspendLayout();
			chkEnabled = new Devart.Windows.Forms.XtraEditors.DCheckEdit();
			chkEnabled.Name = "chkEnabled";
			chkEnabled.InplaceType = DevExpress.XtraEditors.Controls.InplaceType.Outside;
			chkEnabled.BackColor = System.Drawing.Color.Transparent;
			flpContents.Controls.Add(Paddings.Stick(chkEnabled, AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left));
			edValue = new Devart.Windows.Forms.XtraEditors.DSpinEdit();
			edValue.Name = "edValue";
			edValue.InplaceType = DevExpress.XtraEditors.Controls.InplaceType.Outside;
			edValue.EnterMoveNextControl = true;
			edValue.PreferredWidth = 60;
			flpContents.Controls.Add(Paddings.Stick(edValue, AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
			edValue.Properties.IsFloatValue = false;
			// Receives the text after a "{0}" placeholder in Text; see ParseText.
			flpContents.Controls.Add(Paddings.Stick(lbText = new Devart.Windows.Forms.XtraEditors.DLabelControl() { Name = "lbText" }, AnchorStyles.Top | AnchorStyles.Bottom));
			flpContents.ResumeLayout();
			Controls.Add(flpContents);

			chkEnabled.CheckedChanged += new EventHandler(value_Changed);
			chkEnabled.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(value_Changing);
			chkEnabled.KeyDown += new KeyEventHandler(chkEnabled_KeyDown);

			edValue.ValueChanged += new EventHandler(value_Changed);
			edValue.KeyDown += edValue_KeyDown;
		}

		public override string Text
		{
			set { ParseText(value); }
		}

		public override object EditValue
		{
			get
			{
				return base.EditValue;
			}
			set
			{
				// Any other value must be a bool. It becomes the check state, keeps the spin
				// editor's current number, and passes false as the third argument. A value of any
				// other type throws on the cast.
				if (value is CheckableSpinEditValue)
					base.EditValue = value;
				else
					base.EditValue = new CheckableSpinEditValue((bool)value, (int)edValue.Value, false);
				ShowValue();
			}
		}

		protected override EditorClassInfo EditorClassInfo { get { return CustomEditInfo.CheckableSpinEditInfo; } }

		protected override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			// Properties must be a RepositoryItemCheckableSpinEdit, or the next line throws.
			RepositoryItemCheckableSpinEdit rec = Properties as RepositoryItemCheckableSpinEdit;
			chkEnabled.Properties.CheckStyle = rec.CheckStyle;
			edValue.Properties.Increment = rec.Increment;
			edValue.Properties.MaxValue = rec.MaxValue;
			edValue.Properties.MinValue = rec.MinValue;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			chkEnabled.SendMouse(e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			chkEnabled.SendMouseUp(e.Location, e.Button);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			chkEnabled.SendKey(e);
			chkEnabled.Focus();
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			// F2 hands focus to the number, and every other released key goes to the check box.
			if (e.KeyCode == Keys.F2)
				edValue.Select();
			else
				chkEnabled.SendKeyUp(e);
		}

		protected override void OnLookAndFeelChanged(object sender, EventArgs e)
		{
			base.OnLookAndFeelChanged(sender, e);
			UpdateColors();
		}

		private void UpdateColors()
		{
			BackColor = ServiceManager.VisualStyle.GetColor(SkinColors.EnabledStandaloneControlsColorName);
			ForeColor = ServiceManager.VisualStyle.GetColor(SkinColors.EnabledStandaloneControlTextColorName);
		}

		private void ParseText(string value)
		{
			if (!String.IsNullOrEmpty(value))
			{
				// For example, "Limit to {0} rows" gives "Limit to " as the check box caption and
				// " rows" as the label. With no placeholder, the whole text becomes the caption
				// and the label is left unchanged. With several placeholders, only the first piece
				// is used.
				string[] texts = value.Split(new string[] { "{0}" }, StringSplitOptions.None);
				chkEnabled.Text = texts[0];
				if (texts.Length == 2)
					lbText.Text = texts[1];
			}
		}

		private void ShowValue()
		{
			fUpdateLock++;
			try
			{
				CheckableSpinEditValue rec = (CheckableSpinEditValue)EditValue;
				chkEnabled.Checked = rec.CheckState;
				edValue.Value = (decimal)rec.EditValue;
			}
			finally
			{
				fUpdateLock--;
			}
		}

		private void value_Changing(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
		{
			// In radio style the user cannot clear a checked box, because the change is cancelled
			// when the old value is true. Writes made by the code itself are exempt.
			if (fUpdateLock == 0 && chkEnabled.Properties.CheckStyle == CheckStyles.RadioChecked)
				if ((bool)e.OldValue)
					e.Cancel = true;
		}

		private void chkEnabled_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				SetOldValue();
			}
			if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
			{
				// When this control is the active editor of a tree list cell, an arrow key closes
				// the editor and is sent again through SendKey instead of staying with the check
				// box.
				DTreeList tree = Parent as DTreeList;
				if (tree != null && tree.ActiveEditor != null)
				{
					tree.CloseEditor();
					SendKey(e);
				}
			}
			if (e.KeyCode == Keys.F2)
				edValue.Select();
		}

		private void edValue_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
				SetOldValue();
		}

		private void SetOldValue()
		{
			fUpdateLock++;
			try
			{
				CheckableSpinEditValue old = (CheckableSpinEditValue)OldEditValue;
				// The value is rebuilt from OldEditValue with the third argument true and written
				// to base.EditValue, so this class's ShowValue is not run. The editor then tabs
				// away.
				base.EditValue = new CheckableSpinEditValue(old.CheckState, old.EditValue, true);
				IsModified = true;
				ProcessDialogKey(Keys.Tab);
			}
			finally
			{
				fUpdateLock--;
			}
		}

		private void value_Changed(object sender, EventArgs e)
		{
			if (fUpdateLock > 0)
				return;
			CheckableSpinEditValue val = ((CheckableSpinEditValue)EditValue);
			// Acts only when a child differs from the stored value. A changed number also forces
			// the box to checked and records that in the third argument. For example, stored
			// (false, 5) with a spin to 6 becomes (true, 6, true), while a check change alone
			// gives (checked, n, false).
			if (val.CheckState != chkEnabled.Checked || val.EditValue != (int)edValue.Value)
			{
				bool changeCheckUsingValue = false;
				if (val.EditValue != (int)edValue.Value)
					changeCheckUsingValue = (chkEnabled.Checked = true);
				base.EditValue = new CheckableSpinEditValue(chkEnabled.Checked, (int)edValue.Value, changeCheckUsingValue);
				IsModified = true;
			}
		}
	}
}
