/*
 * Signals a failure while building the new-item tree, such as an item-bearing factory with no
 * category attribute.
 */
#region

using System;
using System.Runtime.CompilerServices;

#endregion

namespace Devart.Shell.NewItemForm
{
	internal class NewItemFormInitializtionException : Exception
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public NewItemFormInitializtionException(string message) : base(message)
		{
		}
	}
}
