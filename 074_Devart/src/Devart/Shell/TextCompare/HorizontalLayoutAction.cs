/*
 * Toggles the layout manager's HorizontalLayout flag on one compare control and reports that flag
 * as the action's latched state, so a toggle button stays in step with the manager. The action is
 * always enabled, and Execute always returns true.
 */
namespace Devart.Shell.TextCompare
{
    using Devart.IoC;
    using System.Runtime.CompilerServices;

    public class HorizontalLayoutAction : ILatchedAction, IAction
    {
        /// <summary>
        /// Held for the action's lifetime, and every member reads the layout manager through it.
        /// </summary>
        private readonly TextCompareControl _textCompareControl;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HorizontalLayoutAction(TextCompareControl compareControl)
        {
            this._textCompareControl = compareControl;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Execute(params object[] args)
        {
            // Flips the current value instead of setting a fixed one, so running the action twice
            // restores the original layout.
            this._textCompareControl.LayoutManager.HorizontalLayout = !this._textCompareControl.LayoutManager.HorizontalLayout;
            return true;
        }

        public bool Enabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return true;
            }
        }

        public bool Latched
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._textCompareControl.LayoutManager.HorizontalLayout;
            }
        }

        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "Horizontal Layout";
            }
        }
    }
}
