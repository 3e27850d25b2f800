using System.IO;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>A shared resource of a server (ShareCollection.GetShares): its name, its kind and, for a shared folder, its root.</summary>
  internal class Share
  {
    public Share(string server, string netName, ShareType shareType, string remark)
    {
      Server = server;
      NetName = netName;
      ShareType = shareType;
      Remark = remark;
    }

    public string Server { get; private set; }

    public string NetName { get; private set; }

    public ShareType ShareType { get; private set; }

    public string Remark { get; private set; }

    /// <summary>Whether the share is a shared folder (a disk share, special ones such as C$ included).</summary>
    public bool IsFileSystem
    {
      get { return (ShareType & ~ShareType.Special) == ShareType.Disk; }
    }

    /// <summary>The shared folder as \\server\share, or null for a share that is no folder.</summary>
    public DirectoryInfo Root
    {
      get { return IsFileSystem ? new DirectoryInfo(@"\\" + Server + @"\" + NetName) : null; }
    }
  }
}
