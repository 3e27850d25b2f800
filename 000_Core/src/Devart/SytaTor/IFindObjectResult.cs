using System;

namespace Devart.SytaTor
{
  /// <summary>One object that an object search found.</summary>
  public interface IFindObjectResult
  {
    string Name { get; }

    string Owner { get; }

    /// <summary>The object it belongs to (a column's table), or null.</summary>
    string OwnerObject { get; }

    string OwnerObjectType { get; }

    string Schema { get; }

    string ObjectType { get; }

    string FullName { get; }

    /// <summary>The line of the match in the object's text, or -1.</summary>
    int Location { get; }

    /// <summary>The matched text (a line of the source, or data).</summary>
    string MatchData { get; }

    int ImageIndex { get; }

    /// <summary>Set when the object can no longer be found.</summary>
    bool IsInvalidObject { get; set; }

    /// <summary>Shows the object in the database explorer.</summary>
    void Navigate();

    /// <summary>Opens the object (its source or its data, after the search mode).</summary>
    void Edit(ObjectSearchMode searchMode);
  }
}
