/*
 * Gives access to an InfoBarHost through one read-only property.
 */
using Devart.Shell.Studio.MainView;

namespace CommandBarInterop
{
    internal interface IInfoBarProvider
    {
        InfoBarHost InfoBarHost
        {
            get;
        }
    }
}
