/*
 * Reads Author, Description, Name and SystemComponent from any object's public instance properties
 * by reflection, matching them by name at runtime without referencing the source type. The values
 * are captured once in the constructor, and because the setters are private, the object is
 * read-only afterwards.
 */
using System;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace Manifests
{
  internal class PackageManifest
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public PackageManifest(object source)
    {
      _source = source;
      // A null source throws here, before any property is read.
      _sourceType = source.GetType();
      var _flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty;
      // Each string read uses as, so a property holding another type yields null instead of an
      // exception, while a missing property still throws.
      this.Author = _sourceType.InvokeMember("Author", _flags, null, source, null) as string;
      this.Description = _sourceType.InvokeMember("Description", _flags, null, source, null) as string;
      this.Name = _sourceType.InvokeMember("Name", _flags, null, source, null) as string;
      // Unboxing to bool throws if SystemComponent returns null or a value that is not a bool.
      this.SystemComponent = (bool)_sourceType.InvokeMember("SystemComponent", _flags, null, source, null);
    }

    public string Author
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return _author; }
      [MethodImpl(MethodImplOptions.NoInlining)] private set { _author = value; }
    }

    public string Description
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return _description; }
      [MethodImpl(MethodImplOptions.NoInlining)] private set { _description = value; }
    }

    public string Name
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return _name; }
      [MethodImpl(MethodImplOptions.NoInlining)] private set { _name = value; }
    }

    public bool SystemComponent
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return _systemComponent; }
      [MethodImpl(MethodImplOptions.NoInlining)] private set { _systemComponent = value; }
    }

    private readonly object _source;
    private readonly Type _sourceType;
    private string _author;
    private string _description;
    private string _name;
    private bool _systemComponent;
  }
}
