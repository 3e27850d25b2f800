using System;

namespace Devart.SytaTor
{
  /// <summary>How SytaTorUtils.CreateConnection comes to a connection for a connection string.</summary>
  [Flags]
  public enum ConnectionCreationOptions
  {
    /// <summary>A connection of the list with the same string and name is taken when there is one.</summary>
    Default = 0,
    /// <summary>A connection of the list with the same string and name is taken when there is one.</summary>
    UseExistingConnection = 1,
    /// <summary>A new connection is made even when the list holds one with the same string.</summary>
    CreateNew = 2,
    /// <summary>The connection string must be one that a connection string builder can read (else ArgumentException).</summary>
    CheckConnectionStringCapability = 4,
    /// <summary>The connection keeps its password when saved.</summary>
    StorePassword = 8,
    /// <summary>The connection's options dialog opens, so that the user checks or completes it.</summary>
    ShowOptionsDialog = 16,
    /// <summary>The connection is made for one task and not added to the connection list.</summary>
    Temporary = 32
  }
}
