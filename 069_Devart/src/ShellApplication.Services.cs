/*
 * Two toolbar reset helpers: one resets the command bar service, and the other resets each
 * user-customized XtraBars bar while leaving the status bar and main menu untouched.
 */
using System;

using Devart.Shell;

public partial class ShellApplication : IUserSettings, IDisposable
{
    private void ResetToolbars()
    {
        ((CommandBarService)ServiceManager.CommandBars).Reset();
    }

    private void ClearToolStrips()
    {
        DevExpress.XtraBars.BarManager barManager = (DevExpress.XtraBars.BarManager)((IMainForm)ServiceManager.GetService(typeof(IMainForm))).GetBarManager();
        foreach (DevExpress.XtraBars.Bar bar in barManager.Bars)
        {
            if (!bar.IsStatusBar && !bar.IsMainMenu && bar.IsCustomizedByUser)
                bar.Reset();
        }
    }
}
