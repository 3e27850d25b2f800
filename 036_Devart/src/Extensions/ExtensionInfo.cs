/*
 * Wraps an arbitrary object by reading its public instance properties Header, InstallPath and
 * State through reflection in the constructor, then exposing them as typed read-only properties.
 * The Header value is passed on to PackageManifest, which reads its own properties the same way,
 * so the whole wrapper is built at construction and later changes to the source object are not
 * seen.
 */
using System;
using System.Runtime.CompilerServices;
using System.Reflection;
using Manifests;


namespace Extensions {
  internal class ExtensionInfo {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ExtensionInfo(object obj) {
      _source = obj;
      _sourceType = obj.GetType();
      var _flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty;

      // InvokeMember throws if the property does not exist, and a null Header makes the
      // PackageManifest constructor fail at its GetType call.
      object _header = _sourceType.InvokeMember("Header", _flags, null, obj, null);
      Header = new PackageManifest(_header);
      InstallPath = _sourceType.InvokeMember("InstallPath", _flags, null, obj, null) as string;
      // The unboxing cast throws if the boxed value cannot be unboxed to
      // Installation.InstallState.
      State = (Installation.InstallState)_sourceType.InvokeMember("State", _flags, null, obj, null);
    }

    public PackageManifest Header
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return _header; }
      [MethodImpl(MethodImplOptions.NoInlining)] private set { _header = value; }
    }

    public string InstallPath
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return _installPath; }
      [MethodImpl(MethodImplOptions.NoInlining)] private set { _installPath = value; }
    }

    public Installation.InstallState State
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _state; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      private set { _state = value; }
    }

    private object _source;
    private Type _sourceType;
    private PackageManifest _header;
    private string _installPath;
    private Installation.InstallState _state;
  }
}
