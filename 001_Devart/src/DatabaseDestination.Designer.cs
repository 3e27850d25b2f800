using System;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor.Controls;

partial class DatabaseDestination
{
  /// <summary>
  /// Initializes the component.
  /// </summary>
  private void InitializeComponent()
  {
      this.lbDatabase = new DevExpress.XtraEditors.LabelControl();
      ((System.ComponentModel.ISupportInitialize)(this.cbDatabase.Properties)).BeginInit();
      this.SuspendLayout();
      // lbDatabase
      this.lbDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
      this.lbDatabase.AutoSize = true;
      this.lbDatabase.Enabled = false;
      this.lbDatabase.Location = new System.Drawing.Point(0, 102);
      this.lbDatabase.Name = "lbServerVersion";
      this.lbDatabase.Size = new System.Drawing.Size(53, 13);
      this.lbDatabase.TabIndex = 5;
      this.lbDatabase.Text = "&Database:";
      // cbDatabase
      this.cbDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.cbDatabase.Enabled = false;
      this.cbDatabase.Location = new System.Drawing.Point(0, 119);
      this.cbDatabase.Name = "cbDatabase";
      this.cbDatabase.Size = new System.Drawing.Size(214, 21);
      this.cbDatabase.TabIndex = 6;
      this.cbDatabase.IsUpdating = false;
      this.cbDatabase.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
      this.cbDatabase.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
          new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbDatabase.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      this.cbDatabase.Properties.MaxLength = 128;
      ((IComboSelector)this.cbDatabase).PopupFormClosed += new System.ComponentModel.CancelEventHandler(this.cbDatabase_PopupFormClosed);
      this.cbDatabase.EditValueChanged += new EventHandler(this.cbDatabase_SelectedIndexChanged);
      this.cbDatabase.ListLoadError += new EventHandler<DatabaseListEventArgs>(this.SchemaMetaData_Error);
      // DatabaseDestination
      this.Controls.Add(this.cbDatabase);
      this.Controls.Add(this.lbDatabase);
      ((System.ComponentModel.ISupportInitialize)(this.cbDatabase.Properties)).EndInit();
      this.Name = "DatabaseDestinationControl";
      this.Size = new System.Drawing.Size(214, 130);
      this.ResumeLayout(false);
      this.PerformLayout();
  }

  /// <summary>
  /// Applies the localized texts to the controls.
  /// </summary>
  private void SetupControl()
  {
    this.lbDatabase.Text = Devart.SytaTor.CommonRes.DatabaseDestinationControl_lbSchema_Text;
  }

  private DatabaseComboBox cbDatabase;
  private DevExpress.XtraEditors.LabelControl lbDatabase;
}
