using System;
using System.Text;

namespace Devart.SytaTor
{
  /// <summary>
  /// What a DML generator writes a statement for: the object's full name, how many columns it has when only some
  /// are written (-1: all), custom VALUES and WHERE clauses, the encoding of a stream, and whether the text is formatted.
  /// </summary>
  public class DmlParameters
  {
    public DmlParameters()
      : this(string.Empty)
    {
    }

    public DmlParameters(string objectFullName)
    {
      ObjectFullName = objectFullName;
      ObjectColumnsCount = -1;
      Encoding = Encoding.UTF8;
    }

    public string ObjectFullName { get; set; }

    public int ObjectColumnsCount { get; set; }

    public string CustomValuesClause { get; set; }

    public string CustomWhereClause { get; set; }

    public bool UseFormatter { get; set; }

    public Encoding Encoding { get; set; }

    public IServerInformation ServerInformation { get; set; }
  }
}
