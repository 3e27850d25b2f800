using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor
{
  /// <summary>A provider's writer of DML statements and of values as SQL literals.</summary>
  public interface IDmlGenerator
  {
    ICodeFormatter Formatter { get; set; }

    IOptionGroup Options { get; set; }

    string GenerateSelect(DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues);

    string FormatValue(DmlParameters dmlParams, DmlColumnInfo dmlColumn, object value);
  }
}
