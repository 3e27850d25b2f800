/*
 * Links a parent plan operation to a child, passing null for both ports; only code in the same
 * assembly can create it.
 */
using Devart.Diagram;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
  public class PlanOperationLinkModel : LinkModel
  {
    internal PlanOperationLinkModel(PlanOperationModel parent, PlanOperationModel child)
      : base((ILinkableModel) parent, (Port) null, (ILinkableModel) child, (Port) null)
    {
    }
  }
}
