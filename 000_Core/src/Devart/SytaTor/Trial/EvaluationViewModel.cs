// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
using System.Threading.Tasks;
using Devart.Shell;

namespace Devart.SytaTor.Trial
{
  public class EvaluationViewModel
  {
    public EvaluationViewModel(IProductInfo product, LicenseFileService service) { }
    public Task CloseAsync() { return Task.FromResult(0); }
  }
}
