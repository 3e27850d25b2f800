/*
 * Lets the user pick a data connection for one provider and returns it. GetConnection skips the
 * dialog in two cases: it returns the connection service's default connection when the object
 * explorer is showing or no form is wanted, and it returns the only listed connection when there
 * is exactly one. Otherwise it shows the dialog and tries to open the chosen connection. The
 * connections grid is built after the designer layout. Its selection, double-click and Enter
 * events keep the Connect button's enabled state in step with the selection and can trigger the
 * button.
 */
using System;
using DevExpress.XtraEditors;
using System.Data.Common;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using System.Windows.Forms;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor
{
  public partial class SelectConnectionForm : SizeableDialog
  {
    private Guid providerId;
    private ConnectionsGridControl connectionsControl;

    private SelectConnectionForm()
    {
      this.InitializeComponent();

      this.InitializeStrings();
      this.providerId = Guid.Empty;
      this.LayoutInfo = LayoutInfo.DialogController;
      this.HelpKeyword = DbHelpKeywords.SelectConnectionAndConnect;

      // Under a Russian shell locale, all three buttons are widened from the designer's 105 to 115
      // pixels.
      if (String.Compare(ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName, "ru", StringComparison.InvariantCultureIgnoreCase) == 0)
      {
        int buttonWidth = this.btnCancel.Width = this.btnConnect.Width = 115;
        this.btnNew.Width = buttonWidth;
      }
    }

    public SelectConnectionForm(Guid providerId)
      : this()
    {
      this.providerId = providerId;
      // The grid is created only after providerId is set, because CreateConnectionsGridControl
      // resolves it from that provider's container.
      if (connectionsControl == null)
        InitializeConnectionsControl();
    }

    public IDataConnection GetConnection(bool showForm, IWin32Window owner)
    {
      // No dialog is shown here, and this method does not open the default connection.
      if (this.IsExplorerVisible || !showForm)
      {
        IDataConnectionService connectionService = ServiceManager.GetService<IDataConnectionService>();
        return connectionService.GetDefaultConnection(this.providerId);
      }

      return GetConnection(owner);
    }

    public IDataConnection GetConnection(IWin32Window owner)
    {
      IDataConnection dataConnection = null;

      // With exactly one connection, it is returned without showing the dialog and without calling
      // Open. With zero connections, the dialog is still shown.
      if (this.connectionsControl.ConnectionsCount == 1)
      {
        dataConnection = this.connectionsControl.GetConnection(0);
      }
      else if (ShowDialog(owner) == DialogResult.OK)
      {
        dataConnection = this.connectionsControl.SelectedConnection;

        // A DbException from Open goes to HandleException, and the unopened connection is still
        // returned. Other exception types propagate.
        if (dataConnection != null)
          try
          {
            dataConnection.Open();
          }
          catch (DbException e)
          {
            ServiceManager.HandleException(this, e);
          }
      }

      return dataConnection;
    }

    private bool IsExplorerVisible
    {
      get
      {
        // Counts as visible only if the module and service are both registered, the hierarchy
        // window can take focus and is visible, and its tool-window host, if any, is on screen.
        if (ServiceManager.Modules.IsModuleRegistered(CommonModules.ObjectExplorerGuid))
        {
          if (!ServiceManager.Container.IsRegistered<IExplorerService>())
            return false;

          Control control = (Control)ServiceManager.Container.Resolve<IExplorerService>().HierarchyWindow;
          if (!control.CanFocus || !control.Visible)
            return false;

          ToolWindowControl toolWindowControl = control.Parent as ToolWindowControl;
          return toolWindowControl == null || toolWindowControl.IsOnScreen;
        }

        return false;
      }
    }

    #region Connections

    protected virtual ConnectionsGridControl CreateConnectionsGridControl()
    {
      // For Guid.Empty there is no provider container, so a grid is built with a null argument.
      if (providerId != Guid.Empty)
        return ServiceManager.GetContainer(providerId).Resolve<ConnectionsGridControl>();
      else
        return new ConnectionsGridControl(null);
    }

    private void InitializeConnectionsControl()
    {
      this.connectionsControl = CreateConnectionsGridControl();
      this.SuspendLayout();
      this.tlpButtonPanel.SuspendLayout();
      // 
      // connectionsControl
      // 
      this.connectionsControl.Anchor = ((AnchorStyles)((((AnchorStyles.Top
          | AnchorStyles.Bottom)
          | AnchorStyles.Left)
          | AnchorStyles.Right)));
      this.connectionsControl.Margin = new Padding(0, 4, 0, 4);
      this.connectionsControl.TabIndex = 1;
      this.connectionsControl.ConnectionsSelectedIndexChanged += new EventHandler(lvConnections_SelectedIndexChanged);
      this.connectionsControl.ConnectionsKeyUp += new EventHandler<KeyEventArgs>(lvConnections_KeyUp);
      this.connectionsControl.ConnectionsMouseDoubleClick += new EventHandler<MouseEventArgs>(lvConnections_MouseDoubleClick);
      // Row 1 is the percent-sized middle row, so the grid spans all four columns and takes the
      // remaining height.
      this.tlpButtonPanel.Controls.Add(connectionsControl, 0, 1);
      this.tlpButtonPanel.SetColumnSpan(connectionsControl, 4);
      this.tlpButtonPanel.ResumeLayout(false);
      this.ResumeLayout(false);
      // Matches the button to whatever selection the grid starts with.
      this.btnConnect.Enabled = this.connectionsControl.SelectedConnection != null;
    }

    private void btnNew_Click(object sender, EventArgs e)
    {
      IDataConnection dataConnection = ServiceManager.GetService<IDataConnectionService>().PromptAndAddConnection(this.providerId, true);
      if (dataConnection != null)
      {
        this.connectionsControl.AddNewConnection(dataConnection);
        this.connectionsControl.Focus();
        this.btnConnect.Enabled = true;
      }
    }

    private void lvConnections_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.btnConnect.Enabled = this.connectionsControl.SelectedConnection != null;
    }

    private void lvConnections_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      // PerformClick closes the dialog through btnConnect's DialogResult.OK, exactly like a real
      // click.
      if (this.btnConnect.Enabled)
        this.btnConnect.PerformClick();
    }

    private void lvConnections_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return && this.btnConnect.Enabled)
        this.btnConnect.PerformClick();
    }
    #endregion
  }
}
