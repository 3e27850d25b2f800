using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;

/// <summary>
/// The base of 021's readers of objects under a schema (views, synonyms, defaults, DML triggers, table types, tables,
/// functions, XML schema collections): a metadata query whose rows become models kept under their schema.
/// </summary>
internal abstract class ObjectReaderBase : CollectionQueryBase
{
  protected ObjectReaderBase(string name)
    : base(name)
  {
  }
}
