namespace Devart.IoC
{
    /// <summary>
    /// Represents the action with toggle state that can be checked and unchecked.
    /// </summary>
    public interface ILatchedAction : IAction
    {
        /// <summary>
        /// True when the action is in its checked toggle state.
        /// </summary>
        bool Latched { get; }
    }
}
