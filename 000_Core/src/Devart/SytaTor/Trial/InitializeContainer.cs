// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
namespace Devart.SytaTor.Trial
{
  public class InitializeContainer : IInitializeContainer
  {
  }
}
