/*
 * Edits proxy address, port, user and password by binding each field to a ProxySettingsModel
 * created along with the control. Changes are pushed to the model on each property change rather
 * than on validation.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.VersionControl.UI
{
  internal partial class ProxyEditorControl : XtraUserControl
  {
    private ProxySettingsModel bindingValue = new ProxySettingsModel();

    public ProxyEditorControl()
    {
      InitializeComponent();
      InitializeResources();
      edAddress.DataBindings.Add("Text", BindingValue, "ProxyAddress", false, DataSourceUpdateMode.OnPropertyChanged);
      edPort.DataBindings.Add("Text", BindingValue, "ProxyPort", false, DataSourceUpdateMode.OnPropertyChanged);
      // User and password bind to the object that GetCredentials returns, not to the model itself.
      edUserName.DataBindings.Add("Text", BindingValue.GetCredentials(), "User", false, DataSourceUpdateMode.OnPropertyChanged);
      edPassword.DataBindings.Add("EditValue", BindingValue.GetCredentials(), "Password", false, DataSourceUpdateMode.OnPropertyChanged);
    }

    public ProxySettingsModel BindingValue
    {
      get { return bindingValue; }
      private set { bindingValue = value; }
    }
  }
}
