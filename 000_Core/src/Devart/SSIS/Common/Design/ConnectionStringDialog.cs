using System;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SSIS.Common.Design
{
  /// <summary>
  /// The connection dialog that the connection page's web-login button opens: it shows the
  /// parameters of a copy of the page's connection string for editing and, when closed with OK,
  /// answers the edited string as NewConnectionString (the page's builder is left as it was).
  /// </summary>
  internal class ConnectionStringDialog : Form
  {
    private readonly DbConnectionStringBuilder builder;
    private readonly PropertyGrid grid;
    private readonly Button okButton;
    private readonly Button cancelButton;

    public ConnectionStringDialog(ComponentBase provider, DbConnectionStringBuilder connectionBuilder)
    {
      if (connectionBuilder == null)
        throw new ArgumentNullException("connectionBuilder");
      builder = new DbConnectionStringBuilder();
      builder.ConnectionString = connectionBuilder.ConnectionString;

      grid = new PropertyGrid();
      okButton = new Button();
      cancelButton = new Button();
      SuspendLayout();
      grid.Location = new Point(12, 12);
      grid.Size = new Size(400, 300);
      grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      grid.ToolbarVisible = false;
      grid.SelectedObject = builder;
      okButton.Text = "OK";
      okButton.DialogResult = DialogResult.OK;
      okButton.Location = new Point(256, 324);
      okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      cancelButton.Text = "Cancel";
      cancelButton.DialogResult = DialogResult.Cancel;
      cancelButton.Location = new Point(337, 324);
      cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      AcceptButton = okButton;
      CancelButton = cancelButton;
      ClientSize = new Size(424, 359);
      Controls.Add(grid);
      Controls.Add(okButton);
      Controls.Add(cancelButton);
      FormBorderStyle = FormBorderStyle.SizableToolWindow;
      StartPosition = FormStartPosition.CenterParent;
      ShowInTaskbar = false;
      if (provider != null)
        Text = provider.GetConnectionLabel();
      ResumeLayout(false);
    }

    /// <summary>
    /// The edited connection string.
    /// </summary>
    public string NewConnectionString
    {
      get { return builder.ConnectionString; }
    }
  }
}
