/// <summary>
/// Abstract base that adds no members beyond ConnectableToolWindowControl.
/// </summary>
public abstract class AsyncOperationBase : ConnectableToolWindowControl
{
    protected AsyncOperationBase()
        : base()
    {
    }
}
