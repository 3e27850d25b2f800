// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
using System;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor.Trial
{
  public class ActivateProductEventArgs : EventArgs
  {
    private IProductInfo productInfo;
    private bool isChecked;
    private DialogResult dialogResult;
    public string ActivationKey { get; set; }
    public IProductInfo GetProductInfo() { return productInfo; }
    public void SetProductInfo(IProductInfo value) { productInfo = value; }
    public bool GetIsChecked() { return isChecked; }
    public void SetDialogResult(DialogResult value) { dialogResult = value; }
  }
}
