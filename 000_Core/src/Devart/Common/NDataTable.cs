using System;
using System.Data;

namespace Devart.Common
{
  /// <summary>A data table that a provider's data set makes.</summary>
  internal class NDataTable : DbDataTable
  {
  }
}
