/*
 * Contract for a toolbar host: readiness callback, toolbar item supply and a position update.
 */
using mhnIO1K2jUZOwJ1dcvn;

namespace App.Ui.Toolbars
{
    using DevExpress.XtraBars;

    internal interface IToolbarHost
    {
        void OnReady(ReadyInfo readyInfo);

        BarItem[] GetToolBarItems();

        void UpdatePosition();
    }
}
