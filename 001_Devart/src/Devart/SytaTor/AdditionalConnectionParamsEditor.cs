/*
 * A one-column table layout with three rows: a caption label, a memo edit for free-form additional
 * connection parameters, and an informational note. The memo's text is exposed as Parameters, and
 * its change and validation events are forwarded unchanged. Just before the memo's context menu
 * opens, a submenu is put at its top, built from the keys of the presenter's AdditionalParameters.
 * Choosing an item pastes that key into the memo's inner text box. Presenter must be assigned
 * before the user opens that menu.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;

namespace Devart.SytaTor
{
	public class AdditionalConnectionParamsEditor : DTableLayoutPanel
	{
		private IAdditionalConnectionParamsPresenter fPresenter;
		private readonly DMemoEdit fedAdditionalConnectionParams;

		public AdditionalConnectionParamsEditor()
			: base()
		{
			this.SuspendLayout();

			this.InitColumnStyles(1, ValueTuple.Create(0, new ColumnStyle(SizeType.Percent, 100f)));

			// Of the three rows, row 1 holds the memo edit and is the one given the percent style.
			this.InitRowStyles(3, ValueTuple.Create(1, new RowStyle(SizeType.Percent, 100f)));
			
			this.Controls.Add(
				new DLabelControl()
				{
					Name = "lbAdditionalConnectionParams",
					Text = ProviderRes.AdditionalConnectionParamsEditor_lbAdditionalConnectionParams_Text
				}, 0, 0);

			this.fedAdditionalConnectionParams = new DMemoEdit
			{
				Name = "edAdditionalConnectionParams"
			};
			// Scroll bars are turned off on the memo.
			this.fedAdditionalConnectionParams.Properties.ScrollBars = ScrollBars.None;
			this.fedAdditionalConnectionParams.Properties.BeforeShowMenu += this.edAdditionalConnectionParams_BeforeShowMenu;

			this.Controls.Add(Paddings.Stick(this.fedAdditionalConnectionParams, AnchorStyles.Top), 0, 1);
			this.Controls.Add(new DStatusLabelControl()
			{
				Name = "lbNote_AdditionalConnectionParams",
				Status = new Devart.Windows.Forms.Data.Status(StatusKind.Info, ProviderRes.AdditionalConnectionParamsEditor_lbNoteAdditionalConnectionParams_Text),
				Margin = Paddings.DefaultMargin
			}, 0, 2);

			this.ResumeLayout();
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IAdditionalConnectionParamsPresenter Presenter
		{
			get => this.fPresenter;
			set => this.fPresenter = value;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Parameters
		{
			get => this.fedAdditionalConnectionParams.Text;
			set => this.fedAdditionalConnectionParams.Text = value;
		}

		[Browsable(false)]
		public string OldParameters => this.fedAdditionalConnectionParams.OldEditValue as string;

		/// <summary>
		/// Handlers are attached straight to the memo, so the sender they receive is the memo
		/// control, not this editor.
		/// </summary>
		public event EventHandler ParametersChanged
		{
			add { this.fedAdditionalConnectionParams.EditValueChanged += value; }
			remove { this.fedAdditionalConnectionParams.EditValueChanged -= value; }
		}

		public event EventHandler ParametersValidated
		{
			add { this.fedAdditionalConnectionParams.Validated += value; }
			remove { this.fedAdditionalConnectionParams.Validated -= value; }
		}

		private void edAdditionalConnectionParams_BeforeShowMenu(object sender, BeforeShowMenuEventArgs e)
		{
			// The menu can arrive already holding the submenu, so the caption check stops a second
			// copy being inserted.
			if (e.Menu.Items[0].Caption == ProviderSR.AdditionalConnectionParameters)
			{
				return;
			}

			DXSubMenuItem submenu = new DXSubMenuItem(ProviderSR.AdditionalConnectionParameters);
			// Only the keys are used, as both the item captions and the text that gets pasted; the
			// values are ignored.
			foreach (var p in this.Presenter.AdditionalParameters)
			{
				submenu.Items.Add(new DXMenuItem(p.Key, this.PasteParameter));
			}
			e.Menu.Items.Insert(0, submenu);
		}

		private void PasteParameter(object sender, EventArgs e)
		{
			// The memo hosts a TextBox child, and the first one found is the target, since its
			// Paste(string) replaces the current selection at the caret.
			TextBox edit = null;
			foreach (var control in this.fedAdditionalConnectionParams.Controls)
			{
				edit = control as TextBox;
				if (edit != null)
				{
					break;
				}
			}

			// The sender is the clicked submenu item, so its caption is the parameter key to
			// insert.
			var ddMenuItem = (DXMenuItem)sender;
						
			edit.Paste(ddMenuItem.Caption);
		}

	}
}
