/*
 * A command is identified by a Guid and a name. Optional alias strings can be matched through
 * HasAlias but play no part in equality or hashing.
 */
namespace Devart.Shell.Vs {
using System;
using Devart.Shell;
using Devart.Shell.Utils;

internal struct CommandKey {
  public Guid Id;
  public string Name;
  public string[] Aliases;
  public static readonly CommandKey Empty;

  public CommandKey(Guid id, string name) {
    this.Id = id;
    this.Name = name;
    this.Aliases = null;
  }

  public CommandKey(Guid id, string name, string[] aliases):
  this(id, name) {
    this.Aliases = aliases;
  }

  public override bool Equals(object obj) {
    bool equal = false;
    if (obj != null) {
      CommandKey item = (CommandKey)obj;
      // Names are compared with culture-sensitive CompareTo, while HasAlias matches aliases under
      // the invariant culture.
      equal = Id == item.Id &&
        Name.CompareTo(item.Name) == 0;
    }

    return equal;
  }

  public override int GetHashCode() {
    return Name.GetHashCode() ^ Id.GetHashCode();
  }

  public bool HasAlias(string str) {
    if (Aliases != null) {
      foreach (string item in Aliases) {
        if (string.Equals(str, item, StringComparison.InvariantCulture)) {
          return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// The default Empty value has a null name and Guid.Empty, so it counts as empty.
  /// </summary>
  public static bool IsEmpty(CommandKey key) {
    return string.IsNullOrEmpty(
      key.Name) && key.Id == Guid.Empty;
  }
}
}
