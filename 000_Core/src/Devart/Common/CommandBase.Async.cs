using System;
using System.Threading.Tasks;

namespace Devart.Common
{
  /// <summary>The end of a non-query begun asynchronously (beside EndExecuteReaderForExtension).</summary>
  internal abstract partial class CommandBase
  {
    /// <summary>The count of rows of an execution begun asynchronously (a task that answers it).</summary>
    protected int EndExecuteNonQueryForExtension(IAsyncResult asyncResult)
    {
      Task<int> task = asyncResult as Task<int>;
      if (task == null)
        throw new ArgumentException("The result was not returned by this command.", "asyncResult");
      return task.Result;
    }
  }
}
