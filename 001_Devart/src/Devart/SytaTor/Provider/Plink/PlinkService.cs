/*
 * Keeps one PlinkTunnel per distinct argument set and tracks its users by caller-supplied hash
 * codes. Opening with arguments already in use joins that tunnel, and closing disposes the tunnel
 * once no callers remain. All dictionary access happens under one lock, so a tunnel's start-up,
 * including any host key dialog, blocks other open and close calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Devart.Shell;

namespace Devart.SytaTor.Provider.Plink;

public class PlinkService
{
  private Dictionary<IPlinkArgument, PlinkTunnel> _tunnels = new Dictionary<IPlinkArgument, PlinkTunnel>();
  private object _syncRoot = new object();

  public void OpenConnection(IPlinkArgument plinkArgument, int connectionSupportHashCode)
  {
    lock (this._syncRoot)
    {
      // Lookup relies on the argument's equality, so PlinkArgument instances with equal settings
      // reuse one tunnel.
      if (this._tunnels.ContainsKey(plinkArgument))
      {
        // If that tunnel's process has exited, AddConnection starts it again.
        this._tunnels[plinkArgument].AddConnection(connectionSupportHashCode);
      }
      else
      {
        // Only checked before creating a new tunnel; a local port with any active TCP connection
        // or listener is refused.
        if (IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().FirstOrDefault<TcpConnectionInformation>((Func<TcpConnectionInformation, bool>) (tcp => tcp.LocalEndPoint.Port.ToString() == plinkArgument.LocalPort)) != null
            || IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(ep => ep.Port.ToString() == plinkArgument.LocalPort))
          throw new MessageException(string.Format(SR.PortIsUsedByAnotherApplication, (object) plinkArgument.LocalPort));
        PlinkTunnel tunnel = new PlinkTunnel(plinkArgument);
        // If Start throws here, the tunnel is disposed and not added to the dictionary.
        try
        {
          tunnel.AddConnection(connectionSupportHashCode);
        }
        catch
        {
          tunnel.Dispose();
          throw;
        }
        this._tunnels.Add(plinkArgument, tunnel);
      }
    }
  }

  public void CloseConnection(IPlinkArgument plinkArgument, int connectionSupportHashCode)
  {
    lock (this._syncRoot)
    {
      PlinkTunnel tunnel;
      // Closing unknown arguments is ignored, and removing a hash code that was never added leaves
      // the tunnel running.
      if (!this._tunnels.TryGetValue(plinkArgument, out tunnel))
        return;
      tunnel.RemoveConnection(connectionSupportHashCode);
      if (!tunnel.IsEmpty)
        return;
      this._tunnels.Remove(plinkArgument);
      tunnel.Dispose();
    }
  }
}
