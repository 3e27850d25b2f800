namespace Devart.IoC
{
    /// <summary>
    /// Represents the action with dynamic caption.
    /// </summary>
    public interface IDynamicTextAction : IAction
    {
        /// <summary>
        /// Caption read for the action, letting its displayed text change.
        /// </summary>
        string Text { get; }
    }
}
