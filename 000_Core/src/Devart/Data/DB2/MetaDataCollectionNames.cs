using System.Data.Common;

namespace Devart.Data.DB2
{
  /// <summary>
  /// The metadata collection names Db2SchemaProvider answers: the standard ones of DbMetaDataCollectionNames and
  /// DB2's own Functions and FunctionParameters (the names of the tables it builds for them).
  /// </summary>
  internal static class MetaDataCollectionNames
  {
    public const string MetaDataCollections = "MetaDataCollections";
    public const string DataSourceInformation = "DataSourceInformation";
    public const string DataTypes = "DataTypes";
    public const string Restrictions = "Restrictions";
    public const string FunctionsCollection = "Functions";
    public const string FunctionParametersCollection = "FunctionParameters";
  }
}
