using System;

namespace Devart.Shell
{
  /// <summary>
  /// Marks a class that checks whether a file of the given extension can be opened; of several
  /// verifiers for one extension, the one of the highest Priority asks first.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
  public sealed class DocumentFileVerifierAttribute : Attribute
  {
    public string Extension { get; set; }

    public int Priority { get; set; }
  }
}
