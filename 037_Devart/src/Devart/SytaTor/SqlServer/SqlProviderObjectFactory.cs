/*
 * Maps a requested object-type string to a SQL Server–specific object for the shell's database
 * provider layer, and reports this provider's fixed name, editor factory, object editor factory
 * and language service identifiers. CreateObject looks up the SQL provider's container on every
 * call. It then builds the object through Instantiate, resolves it from that container, or returns
 * a tool window's hosted control. Any unmatched string, and a security manager request whose
 * module is not registered, falls through to the base class.
 */
using System;
using Devart.Data.SqlServer;
using Devart.SytaTor.Controls;
using Devart.Shell;
using System.Runtime.InteropServices;
using Devart.SytaTor.UI;

namespace Devart.SytaTor.SqlServer
{
  [Guid("AA8AFE9C-7D62-4564-B477-C12E62E0F440")]
  public class SqlProviderObjectFactory: DatabaseProviderObjectFactory
  {
    public SqlProviderObjectFactory(IIocContainer container)
    {
      this.container = container;
    }

    private readonly IIocContainer container;

    public override string Name
    {
      get
      {
        return "Sql";
      }
    }

    public override Guid EditorFactoryId
    {
      get
      {
        return DocumentFactories.SqlServerCommonDocumentIdGuid;
      }
    }
    
    public override Guid ObjectEditorFactoryId
    {
      get
      {
        return DocumentFactories.SqlServerObjectDocumentIdGuid;
      }
    }

    public override Guid LanguageServiceId
    {
      get
      {
        return Constants.LanguageServiceIdSql;
      }
    }

    public override object CreateObject(string objectType)
    {
        // The container is looked up once before the switch and captured by the lambdas that
        // resolve from it, so even cases that never use it perform this lookup.
        var sqlContainer = ServiceManager.GetContainer( Constants.SqlProviderId );

        switch (objectType)
        {
            case "ConnectionString":
                return Instantiate(() => new SqlConnectionStringBuilder());
            case "DataConnectionSupport":
                return Instantiate(() => new SqlDataConnectionSupport());
            case "LanguageService":
                return Instantiate(() => sqlContainer.ResolveLanguage());
            case "SecurityManager":
                // The tool window's control is returned only when the security manager module is
                // registered; otherwise break leaves the switch and the request goes to
                // base.CreateObject.
                if (ServiceManager.Modules.IsModuleRegistered(Constants.SqlSecurityManagerModuleId))
                {
                  return ServiceManager.Windows.FindToolWindow(Constants.SqlSecurityManagerToolWindowId).HostedControl;
                }
                break;
            case "ServerInformation":
                return Instantiate(() => new SqlServerInformation());
            case "DataConnectionEditor":
                return Instantiate(() => new Connections.SqlDataConnectionEditor());
            case "DataConnectionPromptDialog":
                return Instantiate(() => new SqlConnectForm());
            case "TableDestinationControl":
                // The control gets its presenter from the SQL container and has its ProviderId
                // property set to the SQL provider id before it is returned.
                return Instantiate(() => {
                    var destControlWithSchema = new TableDestinationControlWithSchema();
                    destControlWithSchema.DestinationPresenter = sqlContainer.Resolve<ITableDestinationWithSchemaPresenter>();
                    destControlWithSchema.SetProperty(DestinationProperty.ProviderId, Constants.SqlProviderId);

                    return destControlWithSchema;
                });
            case "SchemaObjectNameConverter": // what the query builder and its analyzer ask for
                return Instantiate(() => new SqlServerNameConverter());
            case "Operators":
                return Instantiate(() => new Devart.SytaTor.LanguageService.StatementExpressions.Operators());
            case "SqlGenerator":
                return Instantiate(() => new SqlServerSqlGenerator());
            case "ObjectEditorFactory": // as 035's copy of this factory answers it
                // These two are resolved straight from the SQL container rather than passed
                // through Instantiate.
                return sqlContainer.Resolve<IDbObjectEditorFactory>();
            case "ObjectFindProvider":
                return sqlContainer.Resolve<IDbObjectFindProvider>();
        }

        // Reached for unmatched type names, such as "Foo", and for a security manager request
        // without its module.
        return base.CreateObject(objectType);
    }
  }
}
