using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// Members that the connection (054 DataConnection, built with 035's connection list) owes the interfaces of
  /// this build (IDataConnection, INode) and that its version names otherwise or only reads.
  /// </summary>
  public sealed partial class DataConnection
  {
    // A password counts as saved while SecurityInfo holds a value for it (SavePassword's getter); keeping it takes
    // the one the connection string gives, dropping it leaves the key with no value.
    bool IDataConnection.SavePassword
    {
      get { return SavePassword; }
      set
      {
        if (value == SavePassword)
          return;
        string password = null;
        if (value)
        {
          DbConnectionString parsed = new DbConnectionString(connectionString);
          password = (parsed.ContainsKey("Password") ? parsed["Password"] : parsed.ContainsKey("Pwd") ? parsed["Pwd"] : null) ?? string.Empty;
        }
        SecurityInfo.Remove("Pwd");
        SecurityInfo["Password"] = password;
      }
    }

    Guid IDataConnection.CategoryId
    {
      get { return CategoryId; }
      set { UpdateCategory(value); }
    }

    // A connection is a leaf until it is validated (IsAlwaysLeaf's getter): that is its own state, not set from outside.
    bool Devart.Shell.INode.IsAlwaysLeaf
    {
      get { return IsAlwaysLeaf; }
      set { }
    }

    public string DisplayText
    {
      get { return Name; }
    }

    public bool AllowFilterChildren
    {
      get { return true; }
    }

    public bool AllowCountChildren
    {
      get { return false; }
    }
  }
}
