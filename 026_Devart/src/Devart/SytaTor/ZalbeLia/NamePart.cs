/*
 * The IDeclaration constructor copies Name and Type from the declaration. The parameterless
 * constructor leaves both at their defaults for the setters to fill.
 */
using System;
using System.Runtime.CompilerServices;

using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  ///   Holds the name and type of an SQL declaration.
  /// </summary>
  public class NamePart
  {
    private BitSet _type;
    private String _name;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public NamePart()
    { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public NamePart(IDeclaration declaration)
    {
      // A null declaration throws NullReferenceException here.
      Name = declaration.Name;
      Type = declaration.Type;
    }

    public String Name
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _name; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { _name = value; }
    }

    public BitSet Type
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _type; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { _type = value; }
    }
  }
}
