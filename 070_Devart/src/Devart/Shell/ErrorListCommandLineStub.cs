/*
 * Keeps errors in a plain in-memory list with no window attached. Adds, removals and sorting act
 * directly on that list, SelectError does nothing, and Window is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Devart.Shell
{
	internal class ErrorListCommandLineStub : IErrorListService, IService
	{
        public event EventHandler<ErrorListEventArgs> ErrorsAdded;
        public event EventHandler<ErrorListEventArgs> ErrorsChanged;
        public event EventHandler<ErrorListEventArgs> ErrorsRemoved;

		private List<IError> list = new List<IError>();

        /// <summary>
        /// Available for callers to lock on; none of the methods here take this lock.
        /// </summary>
        public object SyncRoot { get; } = new object();

        public IError this[int index]
        {
            get { return this.list[index]; }
        }

        public int Count
        {
            get { return this.list.Count; }
        }

        public IWindow Window { get { return null; } }

        public void Add(IList<IError> errors)
		{
			list.AddRange(errors);
		}

		public void Add(IError error)
		{
			list.Add(error);
		}

		public void Clear()
		{
			list.Clear();
		}

		public void ForEach(Predicate<IError> action)
		{
			// TrueForAll stops at the first element for which the predicate returns false, so
			// returning false from the action ends the walk early.
			list.TrueForAll(action);
		}

		public void Load()
		{
		}

		public void RemoveError(IError error)
		{
			list.Remove(error);
		}

		public void RemoveErrors(Predicate<IError> criteria)
		{
			list.RemoveAll(criteria);
		}

		public void RemoveErrors(string moniker)
		{
			// Compares monikers with string equality, so case matters.
			list.RemoveAll(r => r.Moniker == moniker);
		}

		public void RemoveErrors(IErrorProvider errorProvider)
		{
			list.RemoveAll(r => r.ErrorProvider == errorProvider);
		}

		public void SelectError(IError error)
		{
		}

		public void SortErrors(Comparison<IError> comparison)
		{
			list.Sort(comparison);
		}

		public void Unload()
		{
		}
	}
}
