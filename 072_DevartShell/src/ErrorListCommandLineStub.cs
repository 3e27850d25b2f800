/*
 * Exported through MEF as IErrorListService, this class holds no errors and does nothing. Every
 * method body is empty, and the indexer, Window and SyncRoot all return null. Count reports -1
 * instead of 0, and the declared events are never raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Devart.Shell
{
    [Export(typeof(IErrorListService))]
    internal class ErrorListCommandLineStub : IErrorListService
    {
        #region IErrorListService Members

        public IError this[int index]
        {
            get { return default(IError); }
        }

        public int Count
        {
            // With -1, a loop from 0 to Count runs no times, but a test for Count == 0 is false.
            get { return -1; }
        }

        /// <summary>
        /// Nothing in this class raises these events, so handlers added here are never called.
        /// </summary>
        public event EventHandler<ErrorListEventArgs> ErrorsAdded;

        public event EventHandler<ErrorListEventArgs> ErrorsChanged;

        public event EventHandler<ErrorListEventArgs> ErrorsRemoved;

        public void Add(IList<IError> errors)
        {
        }

        public void Add(IError error)
        {
        }

        public void Clear()
        {
        }

        public void ForEach(Predicate<IError> action)
        {
        }

        public void Load()
        {
        }

        public void RemoveError(IError error)
        {
        }

        public void RemoveErrors(Predicate<IError> criteria)
        {
        }

        public void RemoveErrors(string moniker)
        {
        }

        public void RemoveErrors(IErrorProvider errorProvider)
        {
        }

        public void SelectError(IError error)
        {
        }

        public void SortErrors(Comparison<IError> comparison)
        {
        }

        public void Unload()
        {
        }

        public IWindow Window
        {
            get { return default(IWindow); }
        }

        public object SyncRoot
        {
            get { return default(object); }
        }

        #endregion
    }
}
