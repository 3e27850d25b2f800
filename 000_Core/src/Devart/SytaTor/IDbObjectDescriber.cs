using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>Reads the definitions of database objects from their server.</summary>
  public interface IDbObjectDescriber
  {
    /// <summary>The options that choose what of the objects is described.</summary>
    IOptionGroup Options { get; set; }

    /// <summary>Whether what was described already is read again.</summary>
    bool ForceRefresh { get; set; }

    /// <summary>Describes the one object, with all it needs for its DDL.</summary>
    void DescribeSingleObject(IDbObject dbObject);
  }
}
