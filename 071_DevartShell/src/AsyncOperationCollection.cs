/*
 * Holds async operations in a non-generic list, typed as IAsyncOperation, with lookup by index or
 * by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell
{
	public class AsyncOperationCollection : CollectionBase
	{
		public IAsyncOperation this[int index]
		{
			get
			{
				return (IAsyncOperation)List[index];
			}
		}

		/// <summary>
		/// Linear search that returns the first operation whose Name matches, or null when none
		/// does.
		/// </summary>
		public IAsyncOperation this[string operationName]
		{
			get
			{
				for (int i = 0; i < List.Count; i++)
				{
					if (this[i].Name == operationName)
						return (IAsyncOperation)List[i];
				}
				return null;
			}
		}

		public int Add(IAsyncOperation operation)
		{
			return List.Add(operation);
		}

		public void Remove(IAsyncOperation operation)
		{
			List.Remove(operation);
		}

		public int IndexOf(IAsyncOperation operation)
		{
			return List.IndexOf(operation);
		}
	}
}
