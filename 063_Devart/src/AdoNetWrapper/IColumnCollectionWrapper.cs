/*
 * COM-visible view of a column collection that hands out each column as an IColumnWrapper, found
 * either by position or by name.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Data;

namespace Devart.AdoNetWrapper
{
  [Guid("9AB4A53F-BDC2-43AC-99BB-60F3B55C6C58")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IColumnCollectionWrapper
  {
    int GetCount();

    IColumnWrapper GetColumn(int index);

    IColumnWrapper GetColumnByName(string name);

    bool Contains(string name);

    int IndexOf(string name);
  }
}
