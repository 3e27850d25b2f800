using System;
using System.Data;
using Devart.Data.MySql;
using Devart.Shell;
using DevExpress.XtraEditors.Repository;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The parameters editor of the MySQL container (IParametersControl), which the SQL document's Parameters and its
  /// executor show for a script's :name parameters: 002's command parameter grid on the MySQL parameter and its
  /// types, each type's value typed as text.
  /// </summary>
  internal class MySqlCommandParametersControl : CommandParametersControl
  {
    public MySqlCommandParametersControl() : base(ServiceManager.GetContainer(Constants.MySqlProviderId))
    {
      RegisterRepositoryItem("Text", new RepositoryItemTextEdit(), true);
      foreach (MySqlType type in Enum.GetValues(typeof(MySqlType)))
        RegisterDbType(type, "Text", DBNull.Value, true);
      HelpKeyword = HelpKeywords.ParametersEditor;
    }

    protected override IDataParameter CreateParameter()
    {
      return new CommandParameter();
    }

    protected override Array GetDbTypeValues()
    {
      return Enum.GetValues(typeof(MySqlType));
    }

    protected override Enum GetDbType(IDataParameter parameter)
    {
      return ((CommandParameter)parameter).MySqlType;
    }

    protected override void SetDbType(IDataParameter parameter, Enum dbType)
    {
      ((CommandParameter)parameter).MySqlType = (MySqlType)dbType;
    }
  }
}
