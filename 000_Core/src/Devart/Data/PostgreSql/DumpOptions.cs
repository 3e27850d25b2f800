using System;

namespace Devart.Data.PostgreSql
{
  /// <summary>What a dump writes, single bits combined with |.</summary>
  [Flags]
  internal enum DumpOptions
  {
    None = 0,
    Schemas = 0x1,
    Tables = 0x2,
    Views = 0x4,
    Sequences = 0x8,
    Functions = 0x10,
    Triggers = 0x20,
    Indexes = 0x40,
    Constraints = 0x80,
    Types = 0x100,
    Domains = 0x200,
    Aggregates = 0x400,
    Languages = 0x800,
    Users = 0x1000
  }
}
