/*
 * Extends the command bar control contract with the DevExpress bar item, its link, the link's
 * persisted info and the owning main menu host. It also lets callers set pressed and checked
 * states, refresh the control and handle clicks.
 */
using System;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Devart.Shell.Studio;
using DevExpress.Utils.ViewInfo;
using DevExpress.Utils.Controls;
using Devart.Shell.Studio.MainView;
using DevExpress.XtraBars.ViewInfo;
using Devart.Shell.Studio.Services.CommandBars;

namespace CommandBarInterop
{
    internal interface ICommandBarLinkControl : ICommandBarControl
    {
        LinkPersistInfo PersistInfo
        {
            get;
            set;
        }
        BarItemLink Link
        {
            get;
            set;
        }
        BarItem Item
        {
            get;
        }
        IMainMenu Host
        {
            get;
        }
        void SetPressed(bool pressed);
        bool BeginGroup
        {
            get;
        }
        void Refresh();
        /// <summary>
        /// IsChecked is read-only in this contract, so this method is its only setter here.
        /// </summary>
        void SetChecked(bool isChecked);
        bool IsChecked
        {
            get;
        }
        event EventHandler Click;
    }
}
