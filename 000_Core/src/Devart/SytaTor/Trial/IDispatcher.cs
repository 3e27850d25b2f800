// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
using Devart.Shell;

namespace Devart.SytaTor.Trial
{
  public interface IDispatcher : ISynchronizeInvokeEx
  {
  }
}
