namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>An object that has a data type (a column, a parameter, a variable).</summary>
  public interface ITypedObjectModel : IDbObjectModel
  {
    IDbObjectReference DataType { get; set; }
  }
}
