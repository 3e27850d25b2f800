using System;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// The ExactTarget connection as its select commands take it (as Bigcommerce's commands take
  /// IBigcommerceConnection); ExactTargetConnection implements it.
  /// </summary>
  internal interface IExactTargetConnection : IDataCommand, IDisposable
  {
  }
}
