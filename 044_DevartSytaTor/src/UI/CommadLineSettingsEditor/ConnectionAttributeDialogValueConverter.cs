/*
 * Converter for the connection attribute. GetDialogValue opens the connection manager for the
 * model's provider, preselecting the current data connection if there is one. It returns true only
 * when a connection comes back. Reading gives the stored connection string, adapted to the chosen
 * database name, or null when there is no container or no connection. Writing stores the new
 * connection's support object and resets DatabaseName to that connection's database.
 */
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
  public class ConnectionAttributeDialogValueConverter : IAttributeDialogValueConverter, IAttributeValueConverter
  {
    public bool GetDialogValue(out object newValue, CmdEditorBuilderModel model)
    {
      ConnectableCommandLineParameters lineParameters = (ConnectableCommandLineParameters) model.Parameters;
      IDataConnectionService service = ServiceManager.GetService<IDataConnectionService>();
      newValue = (object) service.ManageConnections(lineParameters.ProviderId, lineParameters.Connection != null ? lineParameters.Connection.DataConnection : (IDataConnection) null, lineParameters.Parent);
      return newValue != null;
    }

    public object GetValueFromModel(CmdEditorBuilderModel model)
    {
      string connectionString = null;
      if (model.Container != null)
      {
        ConnectableCommandLineParameters lineParameters = (ConnectableCommandLineParameters) model.Parameters;
        ConnectableCommandLineHelper commandLineHelper = model.Container.Resolve<ConnectableCommandLineHelper>();
        connectionString = lineParameters.Connection != null ? commandLineHelper.AdaptConnectionString(lineParameters.Connection.ConnectionString, lineParameters.DatabaseName, false) : (string) null;
      }
      return (object) connectionString;
    }

    public void SetValueToModel(CmdEditorBuilderModel model, object value)
    {
      ConnectableCommandLineParameters lineParameters = (ConnectableCommandLineParameters) model.Parameters;
      lineParameters.Connection = (value as IDataConnection).ConnectionSupport;
      // Any database picked before is replaced by the new connection's own database.
      lineParameters.DatabaseName = lineParameters.Connection.Database;
    }
  }
}
