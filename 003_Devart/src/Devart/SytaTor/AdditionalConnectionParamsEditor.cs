/*
 * Hosts a multi-line editor for extra connection-string parameters, exposes its text as Parameters
 * and forwards its change and validation events. The editor's context menu gets a submenu listing
 * the keys from the Presenter's AdditionalParameters, and choosing one pastes that key into the
 * editor's inner text box. Localize, which the constructor runs after InitializeComponent,
 * replaces the designer label texts with resource strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Devart.Shell.Controls;
using DevExpress.Utils.Menu;

namespace Devart.SytaTor
{
  public class AdditionalConnectionParamsEditor : ScalableControl
  {

    #region Constructors

    public AdditionalConnectionParamsEditor()
    {
      // Creates the labels that Localize then writes into, so these two calls must stay in this
      // order.
      InitializeComponent();
      Localize();
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Must be assigned before the editor's context menu opens, because BeforeShowMenu enumerates
    /// its AdditionalParameters.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public IAdditionalConnectionParamsPresenter Presenter { get; set; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public string Parameters
    {
      get
      {
        return edAdditionalConnectionParams.Text;
      }
      set
      {
        edAdditionalConnectionParams.Text = value;
      }
    }

    /// <summary>
    /// The memo's previous edit value. The as cast yields null when that value is not a string.
    /// </summary>
    [Browsable(false)]
    public string OldParameters
    {
      get
      {
        return edAdditionalConnectionParams.OldEditValue as string;
      }
    }

    /// <summary>
    /// Handlers are attached directly to the memo editor's event, so the editor raises them rather
    /// than this control.
    /// </summary>
    public event EventHandler ParametersChanged
    {
      add { edAdditionalConnectionParams.EditValueChanged += value; }
      remove { edAdditionalConnectionParams.EditValueChanged -= value; }
    }

    public event EventHandler ParametersValidated
    {
      add { edAdditionalConnectionParams.Validated += value; }
      remove { edAdditionalConnectionParams.Validated -= value; }
    }

    #endregion Properties

    #region Methods

    #region EventHandlers

    private void BeforeShowMenu(object e, DevExpress.XtraEditors.Controls.BeforeShowMenuEventArgs x)
    {
      // Skips the insert when the first item already has the submenu caption, so reopening a
      // reused menu does not stack duplicate submenus.
      if (x.Menu.Items[0].Caption == ProviderSR.AdditionalConnectionParameters)
        return;
      DXSubMenuItem menuItem = new DXSubMenuItem(ProviderSR.AdditionalConnectionParameters);
      foreach (KeyValuePair<string, string> parameter in Presenter.AdditionalParameters)
        menuItem.Items.Add(new DXMenuItem(parameter.Key, miAdditionalConnectionParametersItem_Click));
      x.Menu.Items.Insert(0, menuItem);
    }

    private void miAdditionalConnectionParametersItem_Click(object e, EventArgs x)
    {
      System.Windows.Forms.TextBox textBox = null;
      // Takes the first TextBox among the memo's child controls as the paste target.
      foreach (var item in edAdditionalConnectionParams.Controls)
      {
        textBox = item as System.Windows.Forms.TextBox;
        if (textBox != null)
          break;
      }
      DXMenuItem menuItem = (DXMenuItem)e;
      // The item caption is the parameter key, so the key is pasted into that text box.
      textBox.Paste(menuItem.Caption);
    }
    #endregion EventHandlers

    #region Disposing

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion Disposing

    #region Generated Code

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
    private DevExpress.XtraEditors.LabelControl lbAdditionalConnectionParams;
    private DevExpress.XtraEditors.MemoEdit edAdditionalConnectionParams;	
    private DevExpress.XtraEditors.LabelControl lbAdditionalConnectionParamsNode;	

    private void InitializeComponent()
    {
      tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      edAdditionalConnectionParams = new DevExpress.XtraEditors.MemoEdit();
      lbAdditionalConnectionParams = new DevExpress.XtraEditors.LabelControl();
      lbAdditionalConnectionParamsNode = new DevExpress.XtraEditors.LabelControl();
      tableLayoutPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)edAdditionalConnectionParams).BeginInit();
      ((System.ComponentModel.ISupportInitialize)edAdditionalConnectionParams.Properties).BeginInit();
      SuspendLayout();
      // 
      // tableLayoutPanel
      // 
      tableLayoutPanel.ColumnCount = 1;
      tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      tableLayoutPanel.Controls.Add(lbAdditionalConnectionParams, 0, 0);
      tableLayoutPanel.Controls.Add(edAdditionalConnectionParams, 0, 1);
      tableLayoutPanel.Controls.Add(lbAdditionalConnectionParamsNode, 0, 2);
      tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
      tableLayoutPanel.Name = "tableLayoutPanel";
      tableLayoutPanel.RowCount = 4;
      tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      tableLayoutPanel.Size = new System.Drawing.Size(320, 250);
      tableLayoutPanel.TabIndex = 4;

      // 
      // edAdditionalConnectionParams
      // 
      edAdditionalConnectionParams.Dock = System.Windows.Forms.DockStyle.Fill;
      edAdditionalConnectionParams.EditValue = "";
      edAdditionalConnectionParams.Location = new System.Drawing.Point(0, 41);
      edAdditionalConnectionParams.Margin = new System.Windows.Forms.Padding(0);
      edAdditionalConnectionParams.Name = "edAdditionalConnectionParams";
      edAdditionalConnectionParams.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
      edAdditionalConnectionParams.Properties.BeforeShowMenu += new DevExpress.XtraEditors.Controls.BeforeShowMenuEventHandler(BeforeShowMenu);
      edAdditionalConnectionParams.Size = new System.Drawing.Size(320, 167);
      edAdditionalConnectionParams.TabIndex = 9;
      edAdditionalConnectionParams.UseOptimizedRendering = true;
      // 
      // lbAdditionalConnectionParams
      // 
      lbAdditionalConnectionParams.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      lbAdditionalConnectionParams.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      lbAdditionalConnectionParams.Location = new System.Drawing.Point(3, 3);
      lbAdditionalConnectionParams.Name = "lbAdditionalConnectionParams";
      lbAdditionalConnectionParams.Size = new System.Drawing.Size(320, 13);
      lbAdditionalConnectionParams.TabIndex = 8;
      lbAdditionalConnectionParams.Text = "Enter a&dditional connection string parameters (will be sent in clear text):";
      // 
      // lbAdditionalConnectionParamsNode
      // 
      lbAdditionalConnectionParamsNode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      lbAdditionalConnectionParamsNode.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      lbAdditionalConnectionParamsNode.Location = new System.Drawing.Point(0, 236);
      lbAdditionalConnectionParamsNode.Margin = new System.Windows.Forms.Padding(0, 8, 4, 0);
      lbAdditionalConnectionParamsNode.Name = "lbAdditionalConnectionParamsNode";
      lbAdditionalConnectionParamsNode.Size = new System.Drawing.Size(320, 13);
      lbAdditionalConnectionParamsNode.TabIndex = 10;
      lbAdditionalConnectionParamsNode.Text = "Note: Connection string parameters override other parameters specified in visual editors.";
      // 
      // AdditionalConnectionParamsEditor
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      Controls.Add(tableLayoutPanel);
      Margin = new System.Windows.Forms.Padding(0);
      Name = "AdditionalConnectionParamsEditor";
      Size = new System.Drawing.Size(330, 230);
      tableLayoutPanel.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)edAdditionalConnectionParams.Properties).EndInit();
      ((System.ComponentModel.ISupportInitialize)edAdditionalConnectionParams).EndInit();
      ResumeLayout(false);
    }

    #endregion Generated Code

    #region Localization

    private void Localize()
    {
      lbAdditionalConnectionParams.Text = ProviderRes.AdditionalConnectionParamsEditor_lbAdditionalConnectionParams_Text;
      lbAdditionalConnectionParamsNode.Text = ProviderRes.AdditionalConnectionParamsEditor_lbAdditionalConnectionParamsNode_Text;
    }

    #endregion Localization

    #endregion Methods

  }
}
