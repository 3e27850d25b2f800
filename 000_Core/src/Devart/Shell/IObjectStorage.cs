namespace Devart.Shell
{
  /// <summary>A tree of named nodes holding named values, walked one node at a time.</summary>
  public interface IObjectStorage
  {
    /// <summary>The value of the name in the current node.</summary>
    object this[string name] { get; set; }

    /// <summary>Makes the child node of the name the current node; createNew makes it start empty.</summary>
    void OpenSubNode(string name, bool createNew);

    /// <summary>Makes the existing child node of the name the current node; KeyNotFoundException when there is none.</summary>
    void OpenSubNode(string name);

    /// <summary>Makes the parent of the current node the current node again.</summary>
    void CloseSubNode();

    /// <summary>The names of the child nodes and values of the current node.</summary>
    string[] GetChildrenNames();
  }
}
