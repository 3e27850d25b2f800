using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The shares of a server, read through the Windows network API (NetShareEnum, level 1). Where the API is missing
  /// (another system) or the server refuses, the collection is empty.
  /// </summary>
  internal class ShareCollection : Collection<Share>
  {
    private const int MaxPreferredLength = -1;
    private const int ErrorMoreData = 234;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct ShareInfo1
    {
      public string NetName;
      public uint Type;
      public string Remark;
    }

    [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
    private static extern int NetShareEnum(string serverName, int level, out IntPtr buffer, int preferredMaxLength, out int entriesRead, out int totalEntries, ref int resumeHandle);

    [DllImport("netapi32.dll")]
    private static extern int NetApiBufferFree(IntPtr buffer);

    public static ShareCollection GetShares(string server)
    {
      ShareCollection shares = new ShareCollection();
      IntPtr buffer = IntPtr.Zero;
      try
      {
        int read, total, resume = 0;
        int result = NetShareEnum(server, 1, out buffer, MaxPreferredLength, out read, out total, ref resume);
        if (result != 0 && result != ErrorMoreData)
          return shares;
        int size = Marshal.SizeOf(typeof(ShareInfo1));
        for (int i = 0; i < read; i++)
        {
          ShareInfo1 info = (ShareInfo1)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + (long)i * size), typeof(ShareInfo1));
          shares.Add(new Share(server, info.NetName, (ShareType)unchecked((int)info.Type), info.Remark));
        }
      }
      catch (DllNotFoundException)
      {
      }
      catch (EntryPointNotFoundException)
      {
      }
      finally
      {
        if (buffer != IntPtr.Zero)
          NetApiBufferFree(buffer);
      }
      return shares;
    }
  }
}
