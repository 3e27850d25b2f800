using System;
using System.Collections.Generic;

namespace Devart.Data.MySql
{
  /// <summary>Keeps the commands made for a physical connection (weakly, so that they can be collected).</summary>
  internal static class CommandTracker
  {
    public static void Attach(List<WeakReference> commands, object command)
    {
      lock (commands)
      {
        commands.RemoveAll(reference => !reference.IsAlive);
        foreach (WeakReference reference in commands)
        {
          if (ReferenceEquals(reference.Target, command))
            return;
        }
        commands.Add(new WeakReference(command));
      }
    }
  }
}
