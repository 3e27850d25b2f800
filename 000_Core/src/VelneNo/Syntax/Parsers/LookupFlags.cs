using System;

namespace VelneNo.Syntax.Parsers
{
  /// <summary>
  /// What a member lookup of a code completion parser takes in.
  /// </summary>
  [Flags]
  public enum LookupFlags
  {
    None = 0,
    AllNamespaces = 0x1,
    EnumType = 0x2,
    EnumValues = 0x4,
    EventHandler = 0x8,
    Field = 0x10,
    IncludePrivate = 0x20,
    Instance = 0x40,
    Method = 0x80,
    Nested = 0x100,
    Private = 0x200,
    Property = 0x400,
    Protected = 0x800,
    Qualified = 0x1000,
    ShortTypeName = 0x2000,
    Static = 0x4000,
    StaticNonPublic = 0x8000,
    WriteOnly = 0x10000
  }
}
