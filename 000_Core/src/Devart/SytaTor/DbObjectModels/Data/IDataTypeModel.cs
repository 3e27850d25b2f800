namespace Devart.SytaTor.DbObjectModels.Data
{
  /// <summary>
  /// A data type model: a system type, or a user type on its base type.
  /// </summary>
  public interface IDataTypeModel : IDbObjectModel
  {
    bool IsSystemType { get; }

    IDbObjectReference BaseType { get; set; }

    /// <summary>The declared length; -1 for a max type (varchar(max)).</summary>
    int Length { get; }
  }
}
