using System;
using System.Runtime.InteropServices;
using Devart.Data.MySql;
using Devart.Shell;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL provider's object factory (IDatabaseProviderObjectFactory of its container, which its module hands
  /// to the provider list): its connection string, connection support, connection editor, password prompt and server information;
  /// other objects are the base factory's. Its Guid is the provider's id, under which its container is found.
  /// </summary>
  [Guid(Constants.MySqlProviderIdString)]
  internal class MySqlProviderObjectFactory : DatabaseProviderObjectFactory
  {
    public override string Name
    {
      get { return "MySql"; }
    }

    public override Guid EditorFactoryId
    {
      get { return Constants.MySqlDocumentFactoryId; }
    }

    /// <summary>No file holds MySQL object editors.</summary>
    public override Guid ObjectEditorFactoryId
    {
      get { return Guid.Empty; }
    }

    public override Guid LanguageServiceId
    {
      get { return Constants.LanguageServiceIdMySql; }
    }

    public override object CreateObject(string objectType)
    {
      switch (objectType)
      {
        case "ConnectionString":
          return new MySqlConnectionStringBuilder();
        case "DataConnectionSupport":
          return new MySqlDataConnectionSupport();
        case "DataConnectionEditor":
          return new MySqlDataConnectionEditor();
        case "DataConnectionPromptDialog":
          return new MySqlConnectForm();
        case "ServerInformation":
          return new MySqlServerInformation();
        case "LanguageService": // what the query builder and its analyzer ask for, with the three below
          return ServiceManager.GetContainer(Guid).ResolveLanguage();
        case "SchemaObjectNameConverter":
          return new MySqlNameConverter();
        case "Operators":
          return new Devart.SytaTor.LanguageService.StatementExpressions.Operators();
        case "SqlGenerator":
          return new MySqlSqlGenerator();
      }
      return base.CreateObject(objectType);
    }
  }
}
