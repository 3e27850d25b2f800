/*
 * Hosts a label, a multi-line memo editor and a note label, and exposes the memo's text as the
 * connection-string parameters, with its change and validation events passed straight through.
 * When the memo's context menu opens, a submenu listing the presenter's parameter names is put at
 * the top, and clicking a name pastes it into the memo at the caret.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils.Menu;
using Devart.Shell.Controls;

namespace Devart.SytaTor
{
  public class AdditionalConnectionParamsEditor : ScalableControl
  {
    /// <summary>
    /// Must be set before the memo's context menu is first opened, because the menu handler reads
    /// its AdditionalParameters.
    /// </summary>
    private IAdditionalConnectionParamsPresenter presenter;
    private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
    private DevExpress.XtraEditors.LabelControl lbAdditionalConnectionParams;
    private DevExpress.XtraEditors.MemoEdit edAdditionalConnectionParams;
		private DevExpress.XtraEditors.LabelControl lbAdditionalConnectionParamsNode;

    public AdditionalConnectionParamsEditor()
    {
      InitializeComponent();
      LoadLocalizableConstants();
    }
	
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IAdditionalConnectionParamsPresenter Presenter
    {
      get { return presenter; }
      set { presenter = value; }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public string Parameters
    {
      get { return edAdditionalConnectionParams.Text; }
      set { edAdditionalConnectionParams.Text = value; }
    }

    [Browsable(false)]
    public string OldParameters
    {
      // The memo's edit value from before the current edit. It is null when that value is not a
      // string.
      get { return edAdditionalConnectionParams.OldEditValue as string; }
    }

    public event EventHandler ParametersChanged
    {
      // Subscriptions go directly to the memo, so handlers receive the memo as sender, not this
      // control.
      add { edAdditionalConnectionParams.EditValueChanged += value; }
      remove { edAdditionalConnectionParams.EditValueChanged -= value; }
    }

    public event EventHandler ParametersValidated
    {
      add { edAdditionalConnectionParams.Validated += value; }
      remove { edAdditionalConnectionParams.Validated -= value; }
    }

    // Event handlers

    private void edAdditionalConnectionParams_BeforeShowMenu(object sender, BeforeShowMenuEventArgs e)
    {
      // The submenu is inserted at index 0, so a matching first caption means it is already there.
      // This check stops a second copy being added.
      if (e.Menu.Items[0].Caption == ProviderSR.AdditionalConnectionParameters)
        return;

      DXSubMenuItem item = new DXSubMenuItem(ProviderSR.AdditionalConnectionParameters);

      // Only the keys become menu items. The dictionary's values are not used here.
      foreach (KeyValuePair<string, string> pair in presenter.AdditionalParameters)
      {
        item.Items.Add(
          new DXMenuItem(pair.Key, new EventHandler(OnSubMenuItemClick)));
      }

      e.Menu.Items.Insert(0, item);
    }

    private void OnSubMenuItemClick(object sender, EventArgs e)
    {
      TextBox edit = null;

      // The memo edits its text through a child TextBox. Pasting there puts the name at the caret
      // and replaces any selected text.
      foreach (object control in edAdditionalConnectionParams.Controls)
      {
        edit = control as TextBox;
        if (edit != null)
          break;
      }

      DXMenuItem item = (DXMenuItem)sender;

      edit.Paste(item.Caption);
    }

		// Internals

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();

      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.edAdditionalConnectionParams = new DevExpress.XtraEditors.MemoEdit();
      this.lbAdditionalConnectionParams = new DevExpress.XtraEditors.LabelControl();
			this.lbAdditionalConnectionParamsNode = new DevExpress.XtraEditors.LabelControl();
			this.tableLayoutPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.edAdditionalConnectionParams)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edAdditionalConnectionParams.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // tableLayoutPanel
      // 
      this.tableLayoutPanel.ColumnCount = 1;
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel.Controls.Add(this.lbAdditionalConnectionParams, 0, 0);
      this.tableLayoutPanel.Controls.Add(this.edAdditionalConnectionParams, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.lbAdditionalConnectionParamsNode, 0, 2);
			this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      this.tableLayoutPanel.RowCount = 4;
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.Size = new System.Drawing.Size(320, 250);
      this.tableLayoutPanel.TabIndex = 4;
      // 
      // edAdditionalConnectionParams
      // 
      this.edAdditionalConnectionParams.Dock = System.Windows.Forms.DockStyle.Fill;
      this.edAdditionalConnectionParams.EditValue = "";
      this.edAdditionalConnectionParams.Location = new System.Drawing.Point(0, 41);
      this.edAdditionalConnectionParams.Margin = new System.Windows.Forms.Padding(0);
      this.edAdditionalConnectionParams.Name = "edAdditionalConnectionParams";
      this.edAdditionalConnectionParams.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
      this.edAdditionalConnectionParams.Properties.BeforeShowMenu += new BeforeShowMenuEventHandler(this.edAdditionalConnectionParams_BeforeShowMenu);
      this.edAdditionalConnectionParams.Size = new System.Drawing.Size(320, 167);
      this.edAdditionalConnectionParams.TabIndex = 9;
      this.edAdditionalConnectionParams.UseOptimizedRendering = true;
      // 
      // lbAdditionalConnectionParams
      // 
      this.lbAdditionalConnectionParams.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.lbAdditionalConnectionParams.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
      this.lbAdditionalConnectionParams.Location = new System.Drawing.Point(3, 3);
      this.lbAdditionalConnectionParams.Name = "lbAdditionalConnectionParams";
      this.lbAdditionalConnectionParams.Size = new System.Drawing.Size(320, 13);
      this.lbAdditionalConnectionParams.TabIndex = 8;
      this.lbAdditionalConnectionParams.Text = "Enter a&dditional connection string parameters (will be sent in clear text):";
			// 
			// lbAdditionalConnectionParamsNode
			// 
			this.lbAdditionalConnectionParamsNode.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lbAdditionalConnectionParamsNode.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbAdditionalConnectionParamsNode.Location = new System.Drawing.Point(0, 236);
			this.lbAdditionalConnectionParamsNode.Margin = new System.Windows.Forms.Padding(0, 8, 4, 0);
			this.lbAdditionalConnectionParamsNode.Name = "lbAdditionalConnectionParamsNode";
			this.lbAdditionalConnectionParamsNode.Size = new System.Drawing.Size(320, 13);
			this.lbAdditionalConnectionParamsNode.TabIndex = 10;
			this.lbAdditionalConnectionParamsNode.Text = "Note: Connection string parameters override other parameters specified in visual " +
    "editors.";
			// 
			// AdditionalConnectionParamsEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Controls.Add(this.tableLayoutPanel);
      this.Margin = new System.Windows.Forms.Padding(0);
      this.Name = "AdditionalConnectionParamsEditor";
      this.Size = new System.Drawing.Size(330, 230);
      this.tableLayoutPanel.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.edAdditionalConnectionParams.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edAdditionalConnectionParams)).EndInit();
      this.ResumeLayout(false);
    }

    private void LoadLocalizableConstants()
    {
      // Runs after InitializeComponent so these resource strings replace the designer's default
      // label texts.
      this.lbAdditionalConnectionParams.Text = ProviderRes.AdditionalConnectionParamsEditor_lbAdditionalConnectionParams_Text;
			this.lbAdditionalConnectionParamsNode.Text = ProviderRes.AdditionalConnectionParamsEditor_lbAdditionalConnectionParamsNode_Text;
		}
	}
}
