/*
 * Maps a provider object type name to a SQL Server specific object, giving a host one entry point
 * for connection builders, editors, dialogs and services of the "Sql" provider. CreateObject
 * switches on the exact string, and most cases pass a constructor lambda to the base Instantiate
 * helper. The editor factory and find provider are instead resolved from the data provider
 * module's container, and unmatched names fall through to the base implementation.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.SytaTor;
using Devart.Data.SqlServer;
using ModuleGuids;

namespace Devart.SytaTor.SqlServer
{
   [Guid("AA8AFE9C-7D62-4564-B477-C12E62E0F440")]
   public class SqlProviderObjectFactory : DatabaseProviderObjectFactory
   {
      /// <summary>
      /// Set by the constructor, but CreateObject declares a local of the same name, so its Resolve
      /// calls use the container fetched from ServiceManager rather than this field.
      /// </summary>
      private IIocContainer container;

      public SqlProviderObjectFactory(IIocContainer container)
      {
         this.container = container;
      }

      public override string Name
      {
         [MethodImpl(MethodImplOptions.NoInlining)]
         get { return "Sql"; }
      }

      public override Guid EditorFactoryId
      {
         get { return ModuleIds.ModuleIdMetadata; }
      }

      public override Guid LanguageServiceId
      {
         get { return ModuleIds.ModuleIdTools; }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override object CreateObject(string objectType)
      {
         IIocContainer container = ServiceManager.GetContainer(ModuleIds.ModuleIdDataProvider);

         // Matching is ordinal and case-sensitive, so any other spelling reaches the default
         // branch.
         switch (objectType)
         {
            case "ConnectionString":
               return DatabaseProviderObjectFactory.Instantiate(() => new SqlConnectionStringBuilder());
            case "DataConnectionSupport":
               return DatabaseProviderObjectFactory.Instantiate(() => new SqlDataConnectionSupport());
            case "LanguageService":
               return DatabaseProviderObjectFactory.Instantiate(() => container.Resolve<IDbLanguageService>());
            case "ServerInformation":
               return DatabaseProviderObjectFactory.Instantiate(() => new ServerInfoSources.ServerInformation2());
            case "DataConnectionEditor":
               return DatabaseProviderObjectFactory.Instantiate(() => new SqlDataConnectionEditors.SqlDataConnectionEditor());
            case "DataConnectionPromptDialog":
               return DatabaseProviderObjectFactory.Instantiate(() => new SqlConnectForm());
            case "ObjectEditorFactory":
               return container.Resolve<IDbObjectEditorFactory>();
            case "SecurityManager":
               // Unlike the other cases, this builds nothing: it looks up a tool window by module
               // id and returns the control that window hosts.
               return ServiceManager.Windows.FindToolWindow(ModuleIds.ModuleIdDiagram).HostedControl;
            case "TableDestinationControl":
               return DatabaseProviderObjectFactory.Instantiate(() => new SchemaSelector.SchemaDestinationControl());
            case "ObjectFindProvider":
               return container.Resolve<IDbObjectFindProvider>();
            default:
               return base.CreateObject(objectType);
         }
      }

   }
}
