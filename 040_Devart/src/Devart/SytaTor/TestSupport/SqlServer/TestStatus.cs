/*
 * Names the states a test can hold, before, during and after execution.
 */
namespace Devart.SytaTor.TestSupport.SqlServer
{
    public enum TestStatus
    {
        None,
        Pending,
        Executing,
        Succeded,
        Failed,
        Aborted,
        Error,
        NotExecuted
    }
}
