namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>The permission set of a CLR assembly.</summary>
  public enum AssemblyPermission
  {
    Safe,
    ExternalAccess,
    Unsafe
  }
}
