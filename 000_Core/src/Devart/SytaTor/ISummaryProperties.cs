using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  public interface ISummaryProperties
  {
    /// <summary>The columns of the summary's grid, in the order of each row's values.</summary>
    IList<SummaryPropertyColumn> Columns { get; }

    /// <summary>The rows: each one value a column.</summary>
    IEnumerable<IList> Values { get; }
  }
}
