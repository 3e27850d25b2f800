namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A model that has an owner (AUTHORIZATION): the owner is a reference the builder adds to it.</summary>
  public interface ISqlAuthorizableModel : IDbObjectModel
  {
  }
}
