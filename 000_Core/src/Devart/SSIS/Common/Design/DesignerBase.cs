using System;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Common.Design
{
  /// <summary>
  /// The query designer of a component, as its helper's CreateDesigner hands it to the SelectStatement
  /// editor: a dialog that shows the component's statement and answers the edited one (SqlCommand)
  /// when closed with OK.
  /// </summary>
  internal class DesignerBase : Form
  {
    protected readonly IServiceProvider serviceProvider;
    protected readonly IDTSComponentMetaData100 metaData;
    protected readonly Variables variables;
    protected readonly Connections connections;
    private readonly TextBox statementBox;

    public DesignerBase(IServiceProvider serviceProvider, IDTSComponentMetaData100 metaData, Variables variables, Connections connections, bool isSource)
    {
      this.serviceProvider = serviceProvider;
      this.metaData = metaData;
      this.variables = variables;
      this.connections = connections;
      Text = metaData != null ? metaData.Name : string.Empty;
      statementBox = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, AcceptsReturn = true };
      Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
      Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
      Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
      buttons.Controls.Add(ok);
      buttons.Controls.Add(cancel);
      Controls.Add(statementBox);
      Controls.Add(buttons);
      AcceptButton = ok;
      CancelButton = cancel;
      foreach (IDTSCustomProperty100 property in metaData.CustomPropertyCollection)
        if (property.Name == "SelectStatement")
          statementBox.Text = property.Value as string ?? string.Empty;
    }

    public string SqlCommand
    {
      get { return statementBox.Text; }
      set { statementBox.Text = value; }
    }
  }
}
