/*
 * When an access key fires on an AccessText whose Tag is an enabled CheckEdit, focus moves to that
 * check box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Editors;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
  public partial class CmdAttributeResource : ResourceDictionary
  {
    private void TextBlockAccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
    {
      if (!((sender as AccessText)?.Tag is CheckEdit tag) || !tag.IsEnabled)
        return;
      tag.Focus();
    }
  }
}
