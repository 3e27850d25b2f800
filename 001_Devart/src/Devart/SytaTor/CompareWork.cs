using Devart.SytaTor;
using System;

namespace Devart.SytaTor
{
    /// <summary>
    /// Delegate for using with the <see cref="CompareOperation.Perform"/> method.
    /// </summary>
	public delegate void CompareWork();
}
