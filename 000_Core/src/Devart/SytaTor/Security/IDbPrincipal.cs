namespace Devart.SytaTor.Security
{
  /// <summary>A user or role of a server: whom privileges are granted to.</summary>
  public interface IDbPrincipal : IDbObject
  {
    PrivilegeCollection SystemPrivileges { get; }
  }
}
