/*
 * Pairs one PlinkProcess with the set of caller hash codes using it. Adding a caller starts the
 * process if it is not running, and removing the last caller stops it; the object stays usable
 * until it is disposed.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.Provider.Plink;

internal class PlinkTunnel : IDisposable
{
  private HashSet<int> _connectionHashCodes = new HashSet<int>();
  private PlinkProcess _process;

  public PlinkTunnel(IPlinkArgument plinkArgument) => this._process = new PlinkProcess(plinkArgument);

  public void Dispose() => this._process.Dispose();

  public bool IsEmpty => this._connectionHashCodes.Count == 0;

  public void AddConnection(int hashCode)
  {
    this._connectionHashCodes.Add(hashCode);
    this.EnsureStarted();
  }

  public void RemoveConnection(int hashCode)
  {
    this._connectionHashCodes.Remove(hashCode);
    if (!this.IsEmpty)
      return;
    this._process.Stop();
  }

  private void EnsureStarted()
  {
    if (this._process.IsRunning)
      return;
    this._process.Start();
  }
}
