using Devart.Shell.Menus;

namespace Devart.Shell
{
    /// <summary>
    /// Describes a command bar control type.
    /// </summary>
    internal static class CommandBarControlTypeEx
    {
		/// <summary>
		/// A given command bar control is a custom control and is not described by any of the other defined command bar control types.
		/// </summary>
		public static CommandBarControlType Custom = (CommandBarControlType)0;
        /// <summary>
        /// Value 7 is cast into the enum, so it does not need a named member there.
        /// </summary>
        public static CommandBarControlType ListPopup = (CommandBarControlType)7;
    }
}
