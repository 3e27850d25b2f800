using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// What a language service parses a script's objects with (the connection, its server, the
  /// owner of names without one, ANSI quotes), and what it found: the objects and whether the text
  /// has syntax errors.
  /// </summary>
  public class DbObjectsInfo
  {
    private readonly Dictionary<string, IList<IDbObject>> dbObjects = new Dictionary<string, IList<IDbObject>>();

    public IDataConnectionSupport ConnectionSupport { get; set; }

    public IServerInformation ServerInformation { get; set; }

    public string Owner { get; set; }

    public bool AnsiQuotes { get; set; }

    /// <summary>The objects found, by their type ("Procedure", "View"...), in the order of the script.</summary>
    public IDictionary<string, IList<IDbObject>> DbObjects
    {
      get { return dbObjects; }
    }

    public bool HasSyntaxErrors { get; set; }
  }
}
