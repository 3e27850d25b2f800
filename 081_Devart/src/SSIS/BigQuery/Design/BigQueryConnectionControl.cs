/*
 * Adapts the shared connection panel for BigQuery. The constructor relabels the user field as
 * Project Id and the password field as an unmasked Cloud Storage bucket field, adds a DataSet Id
 * text box, hides the host, port and database controls, and shrinks the panel. Each field's Tag
 * names the connection-string key that the base OnFieldChanged writes when the field changes.
 * LoadSettings runs the other way: it copies the builder's Project Id, DataSet Id, Persist
 * Security Info and Default Cloud Storage Bucket values into the fields with IsLoading set, so
 * those fills are not written back.
 */
namespace Devart.SSIS.BigQuery.Design
{
  using Devart.SSIS.Common.Design;
  using System;
  using System.Windows.Forms;

  internal class BigQueryConnectionControl : ConnectionControlBase
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TextBox tbDataSetId;
    private System.Windows.Forms.Label lbDataSetId;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Repositions controls that the base constructor has already created and adds the DataSet Id
    /// pair, so it can only run after the base constructor. Layout is suspended around all changes
    /// and resumed at the end, so the group lays out once.
    /// </summary>
    private void Init()
    {
      this.lbDataSetId = new System.Windows.Forms.Label();
      this.tbDataSetId = new System.Windows.Forms.TextBox();
      ((System.ComponentModel.ISupportInitialize)(this.PortUpDown)).BeginInit();
      this.ParametersGroup.SuspendLayout();
      this.SuspendLayout();
      // 
      // PortLabel
      // 
      this.PortLabel.Location = new System.Drawing.Point(10, 149);
      // 
      // PasswordLabel
      // 
      this.PasswordLabel.Location = new System.Drawing.Point(8, 131);
      // Tab order after this method: Web Login 0, Project Id label and box 1 and 2, DataSet Id
      // label and box 3 and 4, bucket label and box 5 and 6.
      this.PasswordLabel.TabIndex = 5;
      // 
      // HostLabel
      // 
      this.HostLabel.Location = new System.Drawing.Point(8, 216);
      // 
      // UserLabel
      // 
      this.UserLabel.Location = new System.Drawing.Point(8, 63);
      this.UserLabel.TabIndex = 1;
      // 
      // ConnectionStringBox
      // 
      this.ConnectionStringBox.Location = new System.Drawing.Point(0, 295);
      this.ConnectionStringBox.Size = new System.Drawing.Size(396, 21);
      // 
      // PasswordBox
      // 
      this.PasswordBox.Location = new System.Drawing.Point(120, 128);
      this.PasswordBox.Size = new System.Drawing.Size(267, 21);
      this.PasswordBox.TabIndex = 6;
      // With an empty Tag, OnFieldChanged ignores this box until the constructor gives it the
      // bucket key.
      this.PasswordBox.Tag = "";
      // 
      // UserIdBox
      // 
      this.UserIdBox.Location = new System.Drawing.Point(120, 60);
      this.UserIdBox.Size = new System.Drawing.Size(267, 21);
      this.UserIdBox.TabIndex = 2;
      // 
      // PortUpDown
      // 
      this.PortUpDown.Location = new System.Drawing.Point(120, 149);
      this.PortUpDown.Size = new System.Drawing.Size(268, 21);
      // 
      // ParametersGroup
      // 
      this.ParametersGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
      | System.Windows.Forms.AnchorStyles.Left) 
      | System.Windows.Forms.AnchorStyles.Right)));
      // Placing the pair in ParametersGroup lets ShiftVisibleControlsUp, ShiftVisibleControlsDown
      // and SetAuthControlsEnabled reach it, because they walk this collection.
      this.ParametersGroup.Controls.Add(this.tbDataSetId);
      this.ParametersGroup.Controls.Add(this.lbDataSetId);
      this.ParametersGroup.Size = new System.Drawing.Size(396, 273);
      // 
      // ConnectionStringLabel
      // 
      this.ConnectionStringLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.ConnectionStringLabel.Location = new System.Drawing.Point(0, 279);
      // 
      // DatabaseComboBox
      // 
      this.DatabaseComboBox.Location = new System.Drawing.Point(120, 186);
      this.DatabaseComboBox.Size = new System.Drawing.Size(267, 21);
      // 
      // DatabaseLabel
      // 
      this.DatabaseLabel.Location = new System.Drawing.Point(10, 186);
      // 
      // PersistSecurityCheck
      // 
      this.PersistSecurityCheck.Location = new System.Drawing.Point(120, 123);
      this.PersistSecurityCheck.TabIndex = 15;
      // 
      // HostComboBox
      // 
      this.HostComboBox.Location = new System.Drawing.Point(120, 216);
      this.HostComboBox.Size = new System.Drawing.Size(267, 21);
      // 
      // WebLoginButton
      // 
      this.WebLoginButton.Location = new System.Drawing.Point(120, 26);
      this.WebLoginButton.TabIndex = 0;
      this.WebLoginButton.Visible = true;
      // 
      // lbDataSetId
      // 
      this.lbDataSetId.AutoSize = true;
      this.lbDataSetId.Location = new System.Drawing.Point(8, 97);
      this.lbDataSetId.Name = "lbDataSetId";
      this.lbDataSetId.Size = new System.Drawing.Size(59, 13);
      this.lbDataSetId.TabIndex = 3;
      this.lbDataSetId.Text = "Data&Set Id";
      // 
      // tbDataSetId
      // 
      this.tbDataSetId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
      | System.Windows.Forms.AnchorStyles.Right)));
      this.tbDataSetId.Location = new System.Drawing.Point(120, 94);
      this.tbDataSetId.Name = "tbDataSetId";
      this.tbDataSetId.Size = new System.Drawing.Size(267, 21);
      this.tbDataSetId.TabIndex = 4;
      // Routes edits to the base handler, which stores the text under the key in this box's Tag.
      this.tbDataSetId.TextChanged += new System.EventHandler(this.OnFieldChanged);
      // 
      // BigQueryConnectionControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "BigQueryConnectionUIControl";
      this.Size = new System.Drawing.Size(402, 331);
      ((System.ComponentModel.ISupportInitialize)(this.PortUpDown)).EndInit();
      this.ParametersGroup.ResumeLayout(false);
      this.ParametersGroup.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// The base constructor builds the connection-string builder from the BigQuery provider's
    /// factory before Init moves the base controls.
    /// </summary>
    public BigQueryConnectionControl() : base(BigQueryProvider.Instance)
    {
      Init();

      // Labels only change what the user sees. The Tags set here decide which connection-string
      // keys OnFieldChanged writes.
      UserLabel.Text = "Project &Id";
      UserIdBox.Tag = "Project Id";
      tbDataSetId.Tag = "DataSet Id";
      PasswordLabel.Text = "Cloud Storage &Bucket";
      // A zero PasswordChar turns off the masking set by the base class, so the bucket name shows
      // as plain text.
      PasswordBox.PasswordChar = '\0';
      PasswordBox.Tag = "Default Cloud Storage Bucket";

      WebLoginButton.Visible = true;
      HostLabel.Visible = false;
      HostComboBox.Visible = false;
      PortLabel.Visible = false;
      PortUpDown.Visible = false;
      DatabaseLabel.Visible = false;
      DatabaseComboBox.Visible = false;
      // Reduces both Height and MinimumSize height by 33 pixels; for example, the 331-pixel height
      // set in Init becomes 298.
      this.ReduceHeight(33);
    }

    /// <summary>
    /// Behaves exactly like OnFieldChanged: the sender's Tag picks the key, and nothing is written
    /// while IsLoading is set.
    /// </summary>
    protected void ForwardFieldChanged(object sender, EventArgs e)
    {
      OnFieldChanged(sender, e);
    }

    public override void LoadSettings()
    {
      // While IsLoading is true, the TextChanged and CheckedChanged events raised by filling the
      // fields do not reach SetConnectionValue. The finally block clears the flag even if a parse
      // below throws.
      IsLoading = true;
      try
      {
        // A null builder value shows as an empty string.
        UserIdBox.Text = GetConnectionBuilder()["Project Id"] == null ? string.Empty : GetConnectionBuilder()["Project Id"].ToString();
        tbDataSetId.Text = GetConnectionBuilder()["DataSet Id"] == null ? string.Empty : GetConnectionBuilder()["DataSet Id"].ToString();
        // bool.Parse accepts only true or false text, ignoring case. Any other stored value throws
        // FormatException.
        PersistSecurityCheck.Checked = (GetConnectionBuilder()["Persist Security Info"] != null) ? bool.Parse(GetConnectionBuilder()["Persist Security Info"].ToString()) : false;
        PasswordBox.Text = GetConnectionBuilder()["Default Cloud Storage Bucket"] == null ? string.Empty : GetConnectionBuilder()["Default Cloud Storage Bucket"].ToString();
        // Refreshes the displayed string here, because IsLoading suppressed the SetConnectionValue
        // calls that normally do it.
        ConnectionStringBox.Text = BuildConnectionString();
      }
      finally
      {
        IsLoading = false;
      }
    }
  }
}
