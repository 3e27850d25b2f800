/*
 * Parameter list for COM clients. Entries are addressed by index, by name or by wrapper instance.
 * It supports add, insert, remove and clear, and it reports whether it is fixed-size or read-only.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.AdoNetWrapper
{
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [Guid("AAF750FD-0B4A-4C46-B5A0-6449B7F6F1A7")]
  public interface IParameterCollectionWrapper
  {
    int GetCount();

    bool GetIsFixedSize();

    bool GetIsReadOnly();

    IParameterWrapper GetParameter(int index);

    IParameterWrapper GetParameterByName(string parameterName);

    bool Contains(IParameterWrapper value);

    bool Contains(string parameterName);

    int IndexOf(IParameterWrapper value);

    int IndexOf(string parameterName);

    int Add(IParameterWrapper value);

    void Insert(int index, IParameterWrapper value);

    void Remove(IParameterWrapper value);

    void RemoveAt(int index);

    void RemoveAt(string parameterName);

    void Clear();
  }
}
