using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor.Utils
{
  /// <summary>
  /// Describes the objects added by AddObjectInfo and generates their DDL (a provider's DdlGenerator).
  /// </summary>
  public interface IDdlGenerator
  {
    event EventHandler<DescribeProgressEventArgs> Progress;

    event EventHandler<ObjectDdlGeneratedEventArgs> ObjectDdlGenerated;

    event EventHandler<DbObjectErrorEventArgs> Error;

    IDataConnectionSupport ConnectionSupport { get; set; }

    SchemaType SchemaType { get; set; }

    IDbCommandExtension Command { get; set; }

    bool AnalyseDependencies { get; set; }

    bool UseDefaultErrorHandler { get; set; }

    /// <summary>Whether objects are read from the server again rather than taken from the cache.</summary>
    bool ForceRefresh { get; set; }

    IOptionGroup Options { get; set; }

    void AddObjectInfo(string owner, string objectType, ICollection<IDbObject> dbObjects);

    void AddObjectInfo(string owner, string objectType, string schema, ICollection<string> names);

    void AddObjectInfo(string owner, string objectType, string schema, string name);

    void AddObjectInfo(string owner, string objectType, IDbObject dbObject);

    void ClearObjectInfo();

    void Abort();

    void GenerateDdl();

    IDdlCollection GetDdlCollection();
  }
}
