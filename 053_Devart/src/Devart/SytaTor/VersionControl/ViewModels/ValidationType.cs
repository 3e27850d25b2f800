/*
 * Lists the five cases that validation can apply to: connecting, browsing, testing a connection,
 * creating and editing.
 */
using System.Windows.Forms;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell.Controls;
using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.VersionControl.ViewModels {
    public enum ValidationType {
        Connect,
        Browse,
        TestConnection,
        Create,
        Edit
    }
}
