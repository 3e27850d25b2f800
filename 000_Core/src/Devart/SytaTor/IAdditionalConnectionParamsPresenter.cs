using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  public interface IAdditionalConnectionParamsPresenter
  {
    /// <summary>The additional connection parameters a user may add: each name with the values it takes.</summary>
    Dictionary<string, string> AdditionalParameters { get; }
  }
}
