using Devart.SytaTor.DbObjects;

namespace er4Mmu2DaJvegJGoZj
{
  /// <summary>The user editor as the user's general page calls it: after the authentication plugin changes, the editor refreshes its tab pages for the object.</summary>
  public interface YPRExu6alOJSl77vlw
  {
    void S1io34wcK(DbObject dbObject);
  }
}
