using System;
using Devart.Shell;

namespace Devart.SytaTor.DbObjects
{
  public delegate void OnStartInternalOperationHandler(IAsyncOperation operation);
}
