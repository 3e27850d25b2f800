// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
using System;
using System.Windows.Forms;

namespace Devart.SytaTor.Trial
{
  public interface ILicenseActivationForm : IDisposable
  {
    DialogResult ShowDialog(IWin32Window owner);
  }
}
