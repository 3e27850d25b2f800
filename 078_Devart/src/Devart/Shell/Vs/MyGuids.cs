/*
 * Holds one fixed identifier, Id, as a static read-only Guid.
 */
using System;

namespace Devart.Shell.Vs
{
  internal class MyGuids
  {
    public static readonly Guid Id = new Guid("84F96DFF-6A15-4a59-89E5-4C5A184479FE");
  }
}
