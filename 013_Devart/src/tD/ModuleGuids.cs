/*
 * Holds a single fixed Guid, exposed as a static read-only field.
 */
using System;

namespace tD
{
  static class ModuleGuids
  {
    public static readonly Guid Id = new Guid("0A7C82A1-6407-4DDB-8F5C-CF70985BCB1E");
  }
}
