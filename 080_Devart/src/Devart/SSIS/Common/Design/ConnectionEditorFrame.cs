/*
 * Hosts a connection configuration form inside a panel and surrounds it with test, advanced and
 * license buttons. BindConnection stores a connection manager and an editor component.
 * RefreshConnection then asks the editor for a new configuration form, fills its builder from the
 * manager and forwards its change events to handlers added through AddConnectionChangedHandler.
 * The connection string, the connection test and the advanced dialog all read the current form's
 * builder, so none of them does useful work until BindConnection has run.
 */
using System;
using System.Windows.Forms;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.SSIS.SqlShim;

namespace Devart.SSIS.Common.Design
{
  internal class ConnectionEditorFrame : UserControl
  {
    private ComponentBase m_connectionEditor;
    private ConnectionManager m_conn;
    private string m_connectionstring;
    private ConnectionControlBase container;
    /// <summary>
    /// Subscribers added by AddConnectionChangedHandler; they are called whenever the hosted form
    /// reports a connection change.
    /// </summary>
    private ComponentEventHandler typechanged;

    private System.ComponentModel.IContainer components;
    private Button btAdvanced;
    private Button btTest;
    private Panel pnConnectionFrame;
    private ComboBox cbConnection;
    private Label lbConnection;
    private ImageList ilImages;
    private Button btLicenseInfo;

    public ConnectionEditorFrame()
    {
      InitializeComponent();
    }

    public string GetConnectionString()
    {
      // Before a form is bound there is no builder, so an empty string is returned.
      if (container == null)
        return string.Empty;

      return container.ConnectionBuilder().ToString();
    }

    public void SetConnectionString(string value)
    {
      m_connectionstring = value;
    }

    public void ApplyChanges()
    {
      // Only forwards the stop to the hosted form; nothing happens if no connection has been
      // bound.
      if (container != null)
        container.StopHostScan();
    }

    private void RefreshConnection()
    {
      if (m_connectionEditor != null)
      {
        // The previous form is disposed and the panel emptied before a new form is created, so
        // rebinding never leaves two forms in the panel.
        if (container != null)
          container.Dispose();
        pnConnectionFrame.Controls.Clear();

        container = m_connectionEditor.CreateConfigurationForm();

        if (container != null)
        {
          SuspendLayout();
          pnConnectionFrame.Controls.Add(container);
          container.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
              | AnchorStyles.Left)
              | AnchorStyles.Right));
          container.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          container.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          container.Dock = System.Windows.Forms.DockStyle.Fill;
          container.ConnectionChanged += new ComponentEventHandler(OnTypeChanged);

          // Order matters: the builder gets the manager's string first, the editor then applies
          // manager-specific settings to that builder, and only then does the form read the
          // builder into its controls.
          if (m_conn != null)
          {
            container.ConnectionBuilder().ConnectionString = m_conn.ConnectionString;
            m_connectionEditor.ApplyConnectionManagerSettings(m_conn, container.ConnectionBuilder());
            container.LoadSettings();
          }
          ResumeLayout(false);
        }
        // Both buttons start hidden in InitializeComponent and appear once an editor is bound,
        // even if the editor returned no form.
        btTest.Visible = true;
        btAdvanced.Visible = true;
      }
    }

    /// <summary>
    /// Wired to the Test Connection button; passing true reports success or failure in message
    /// boxes instead of throwing.
    /// </summary>
    private void btAdvanced_Click(object sender, EventArgs e)
    {
      TestConnection(true);
    }

    /// <summary>
    /// With checkconn true the outcome is shown to the user; with false, errors reach the caller as
    /// exceptions. A non-empty string from GetDefaultDatabase is treated as a validation error and
    /// thrown before any connection is created.
    /// </summary>
    public void TestConnection(bool checkconn)
    {
      DbConnection testconnection = null;
      Cursor before = Cursor;

      try
      {
        Cursor = Cursors.WaitCursor;
        if (m_connectionEditor != null && container != null)
        {
          try
          {
            ((CommonConnectionManager)m_conn.InnerObject).EnsureProductActivated();

            string validateresult = m_connectionEditor.GetDefaultDatabase(container.ConnectionBuilder());
            if (!String.IsNullOrEmpty(validateresult))
              throw new InvalidOperationException(validateresult);

            testconnection = m_connectionEditor.GetProviderFactory().CreateConnection();
            testconnection.ConnectionString = container.ConnectionBuilder().ToString();
            testconnection.Open();
            m_connectionEditor.OnConnectionOpened(testconnection);
            if (checkconn)
              MessageLog.ShowInfo("Successfully connected.");
          }
          catch (Exception ex)
          {
            // An empty connection string on a created connection means the builder produced
            // nothing usable, so a generic message replaces the provider's exception.
            if (testconnection != null && String.IsNullOrEmpty(testconnection.ConnectionString))
            {
              string message = "Connection properties are not properly initialized.";
              if (checkconn)
                MessageLog.ShowError(message);
              else
                throw new InvalidOperationException(message);
            }
            else
            {
              if (checkconn)
                MessageLog.ShowException(ex);
              else
                throw;
            }
          }
        }
      }
      finally
      {
        // Runs on every path, restoring the cursor and closing the probe connection whether or not
        // it opened.
        Cursor = before;
        if (testconnection != null)
        {
          testconnection.Close();
          testconnection.Dispose();
        }
      }
    }

    /// <summary>
    /// Wired to the Advanced button: edits a copy of the current settings in a dialog and copies
    /// the result back into the form only on OK.
    /// </summary>
    private void btAdvanced_Click_1(object sender, EventArgs e)
    {
      if (container != null && m_connectionEditor != null)
      {
        DbConnection testconnection = m_connectionEditor.GetProviderFactory().CreateConnection();
        testconnection.ConnectionString = container.ConnectionBuilder().ConnectionString;

        using (AdvancedConnectionDialog advdlg = new AdvancedConnectionDialog(testconnection, m_connectionEditor))
        {
          if (advdlg.ShowDialog(this.ParentForm) == DialogResult.OK)
          {
            container.ConnectionBuilder().ConnectionString = advdlg.ConnectionBuilder.ConnectionString;
            container.LoadSettings();
          }
        }
      }
    }

    /// <summary>
    /// Creates a connection and assigns the string without opening it, so it catches only errors
    /// raised while creating the connection or setting the string. Returns true when nothing is
    /// bound or the string is empty.
    /// </summary>
    internal bool ValidateConnection()
    {
      DbConnection connnection = null;
      try
      {
        if (m_connectionEditor != null && container != null)
        {
          if (!String.IsNullOrEmpty(GetConnectionString()))
          {
            connnection = m_connectionEditor.GetProviderFactory().CreateConnection();
            connnection.ConnectionString = GetConnectionString();
          }
        }
      }
      catch (Exception ex)
      {
        MessageLog.ShowException(ex);
        return false;
      }
      finally
      {
        if (connnection != null)
        {
          connnection.Close();
          connnection.Dispose();
        }
      }
      return true;
    }
    
    /// <summary>
    /// id must not be null because its ConnectionString is read directly; the fields are set first
    /// because RefreshConnection reads them.
    /// </summary>
    public void BindConnection(ConnectionManager id, ComponentBase editor)
    {
      m_connectionEditor = editor;
      m_conn = id;
      m_connectionstring = id.ConnectionString;
      RefreshConnection();
    }

    internal void AddConnectionChangedHandler(ComponentEventHandler handler)
    {
      typechanged += handler;
    }

    internal void RemoveConnectionChangedHandler(ComponentEventHandler handler)
    {
      typechanged -= handler;
    }

    private void OnConnectionChanged(ConnectionChangedArgs args)
    {
      // The delegate is null when no handler is registered.
      if (typechanged != null)
        typechanged(this, args);
    }

    private void OnTypeChanged(object sender, ConnectionChangedArgs args)
    {
      OnConnectionChanged(args);
    }

    private void btnInfo_Click(object sender, EventArgs e)
    {
      new LicenseInfoDialog(m_connectionEditor, m_conn).ShowDialog(this);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionEditorFrame));
      this.btAdvanced = new System.Windows.Forms.Button();
      this.btTest = new System.Windows.Forms.Button();
      this.pnConnectionFrame = new System.Windows.Forms.Panel();
      this.cbConnection = new System.Windows.Forms.ComboBox();
      this.ilImages = new System.Windows.Forms.ImageList(this.components);
      this.lbConnection = new System.Windows.Forms.Label();
      this.btLicenseInfo = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // btAdvanced
      // 
      this.btAdvanced.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.btAdvanced.Location = new System.Drawing.Point(115, 326);
      this.btAdvanced.Margin = new System.Windows.Forms.Padding(4);
      this.btAdvanced.Name = "btAdvanced";
      this.btAdvanced.Size = new System.Drawing.Size(96, 23);
      this.btAdvanced.TabIndex = 13;
      this.btAdvanced.Text = "&Advanced...";
      this.btAdvanced.Visible = false;
      this.btAdvanced.Click += new System.EventHandler(this.btAdvanced_Click_1);
      // 
      // btTest
      // 
      this.btTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.btTest.Location = new System.Drawing.Point(11, 326);
      this.btTest.Margin = new System.Windows.Forms.Padding(4);
      this.btTest.Name = "btTest";
      this.btTest.Size = new System.Drawing.Size(96, 23);
      this.btTest.TabIndex = 12;
      this.btTest.Text = "&Test Connection";
      this.btTest.Visible = false;
      this.btTest.Click += new System.EventHandler(this.btAdvanced_Click);
      // 
      // pnConnectionFrame
      // 
      this.pnConnectionFrame.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
          | System.Windows.Forms.AnchorStyles.Left)
          | System.Windows.Forms.AnchorStyles.Right)));
      this.pnConnectionFrame.Location = new System.Drawing.Point(11, 7);
      this.pnConnectionFrame.Margin = new System.Windows.Forms.Padding(4);
      this.pnConnectionFrame.Name = "pnConnectionFrame";
      this.pnConnectionFrame.Size = new System.Drawing.Size(606, 311);
      this.pnConnectionFrame.TabIndex = 11;
      // 
      // cbConnection
      // 
      this.cbConnection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
          | System.Windows.Forms.AnchorStyles.Right)));
      this.cbConnection.DropDownHeight = 350;
      this.cbConnection.Enabled = false;
      this.cbConnection.IntegralHeight = false;
      this.cbConnection.Location = new System.Drawing.Point(79, 7);
      this.cbConnection.Margin = new System.Windows.Forms.Padding(4);
      this.cbConnection.Name = "cbConnection";
      this.cbConnection.Size = new System.Drawing.Size(532, 21);
      this.cbConnection.TabIndex = 10;
      this.cbConnection.Visible = false;
      // 
      // ilImages
      // 
      this.ilImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilImages.ImageStream")));
      this.ilImages.TransparentColor = System.Drawing.Color.Transparent;
      this.ilImages.Images.SetKeyName(0, "Database.png");
      this.ilImages.Images.SetKeyName(1, "ConnectionOpen.png");
      // 
      // lbConnection
      // 
      this.lbConnection.AutoSize = true;
      this.lbConnection.Enabled = false;
      this.lbConnection.Location = new System.Drawing.Point(9, 11);
      this.lbConnection.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lbConnection.Name = "lbConnection";
      this.lbConnection.Size = new System.Drawing.Size(67, 13);
      this.lbConnection.TabIndex = 9;
      this.lbConnection.Text = "Data &Source";
      this.lbConnection.Visible = false;
      // 
      // btLicenseInfo
      // 
      this.btLicenseInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.btLicenseInfo.Location = new System.Drawing.Point(218, 326);
      this.btLicenseInfo.Name = "btLicenseInfo";
      this.btLicenseInfo.Size = new System.Drawing.Size(96, 23);
      this.btLicenseInfo.TabIndex = 14;
      this.btLicenseInfo.Text = "License Info";
      this.btLicenseInfo.UseVisualStyleBackColor = true;
      this.btLicenseInfo.Click += new System.EventHandler(this.btnInfo_Click);
      // 
      // ConnectionEditorFrame
      // 
      this.Controls.Add(this.btLicenseInfo);
      this.Controls.Add(this.btAdvanced);
      this.Controls.Add(this.btTest);
      this.Controls.Add(this.pnConnectionFrame);
      this.Controls.Add(this.cbConnection);
      this.Controls.Add(this.lbConnection);
      this.Name = "ConnectionEasyEditorFrame";
      this.Size = new System.Drawing.Size(626, 352);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
