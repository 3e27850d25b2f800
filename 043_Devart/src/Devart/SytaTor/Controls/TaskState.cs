using System.Diagnostics.CodeAnalysis;

namespace Devart.SytaTor.Controls
{
    /// <summary>
    /// Represents a state of a performed task.
    /// </summary>
    public enum TaskState { Pending, Started, Completed, Failed }
}
