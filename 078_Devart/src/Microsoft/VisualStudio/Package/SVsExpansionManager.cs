/*
 * Declares no members; its only content is the Guid attribute on the type.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Package
{
  [Guid("4970C2BC-AF33-4a73-A34F-18B0584C40E4")]
  internal class SVsExpansionManager
  {
  }
}
