/*
 * Abstract hook that turns a parsed DateTime into a result of type T0.
 */
using Devart.Common;
using Devart.Data;
using System;

namespace Devart.Data
{
  internal abstract class DateTimeConverter<T0>
  {
    public abstract T0 Convert(DateTime value);
  }
}
