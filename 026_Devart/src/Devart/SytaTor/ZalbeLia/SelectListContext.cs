/*
 * Creates a select-column context that also sets AllowedSmartTag to 1 and AllowCheckColumns to
 * true when it is constructed.
 */
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ZalbeLia
{
  internal class SelectListContext : SelectColumnContext
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SelectListContext(string name)
      : base(name)
    {
      SetProperty("AllowedSmartTag", 1);
      SetProperty("AllowCheckColumns", true);
    }
  }
}
