using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor.Utils
{
  /// <summary>
  /// Makes the DDL of the objects added to it (AddObjectInfo), object by object
  /// (ObjectDdlGenerated) or as one collection.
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

    /// <summary>Whether errors are shown by the generator itself rather than only raised as Error.</summary>
    bool UseDefaultErrorHandler { get; set; }

    IOptionGroup Options { get; set; }

    void AddObjectInfo(string owner, string objectType, ICollection<IDbObject> dbObjects);

    void AddObjectInfo(string owner, string objectType, string schema, ICollection<string> names);

    void AddObjectInfo(string owner, string objectType, string schema, string name);

    void AddObjectInfo(string owner, string objectType, IDbObject dbObject);

    void ClearObjectInfo();

    void Abort();

    /// <summary>Makes the DDL, raising ObjectDdlGenerated for each object.</summary>
    void GenerateDdl();

    IDdlCollection GetDdlCollection();
  }
}
