/*
 * Root model type for the plan diagram; it adds nothing to the base root model.
 */
using Devart.Diagram;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
  public class PlanRootModel : RootModel
  {
  }
}
