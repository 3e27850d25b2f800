using System;
using System.Collections;
namespace Devart.Shell {

	/// <summary>
	/// Коллекция объектов IAsyncOperation
	/// </summary>
	public class AsyncOperationCollection: CollectionBase {
		/// <summary>
		/// Индексатор
		/// </summary>
		public IAsyncOperation this[int index] {
			get {
				return (IAsyncOperation)List[index];
			}
		}

		/// <summary>
		/// Индексатор
		/// </summary>
		public IAsyncOperation this[string operationName] {
			get {
				for (int i = 0; i < List.Count; i++) {
					// Names are compared with ordinal, case-sensitive string equality; when
					// several operations share a name, the first one added wins, and an unknown
					// name gives null.
					if (this[i].Name == operationName)
						return (IAsyncOperation)List[i];
				}
				return null;
			}
		}

		/// <summary>
		/// Метод для добавления операции
		/// </summary>
		public int Add(IAsyncOperation operation) {
			// Duplicates are not rejected, so the same operation can be added twice and then needs
			// two removals.
			return List.Add(operation);
		}

		/// <summary>
		/// Метод для удаления операции
		/// </summary>
		public void Remove(IAsyncOperation operation) {
			List.Remove(operation);
		}

		/// <summary>
		/// Метод для получения индекса операции
		/// </summary>
		public int IndexOf(IAsyncOperation operation) {
			return List.IndexOf(operation);
		}
	}
}
