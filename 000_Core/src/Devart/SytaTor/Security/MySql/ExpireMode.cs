namespace Devart.SytaTor.Security.MySql
{
  /// <summary>How a MySQL account's password expires: the server's default lifetime, after a number of days, never, or at once.</summary>
  public enum ExpireMode
  {
    Default,
    Interval,
    Never,
    Expire
  }
}
