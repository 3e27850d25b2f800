namespace Devart.IoC
{
    /// <summary>
    /// Represents the action that can be visible or hidden.
    /// </summary>
    public interface IVisibleAction : IAction
    {
        /// <summary>
        /// True when the action is shown; false when hidden.
        /// </summary>
        bool Visible { get; }
    }
}
