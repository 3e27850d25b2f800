/*
 * Unknown is the enum's default value, used by BarItemWrapperDockingMenu; both are mutable static
 * fields, not constants.
 */
using Devart.Shell;
namespace im
{
    internal static class FactoryCommandBarControlType
    {
        public static Devart.Shell.CommandBarControlType Unknown = default(Devart.Shell.CommandBarControlType);

        public static Devart.Shell.CommandBarControlType DockingWindow = (Devart.Shell.CommandBarControlType)7;
    }
}
