namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
  /// <summary>The Windows account that an operating system proxy of the copy database job runs under.</summary>
  public class ProxyAccountInfo
  {
    public string UserName { get; set; }

    public string Password { get; set; }
  }
}
