/*
 * Holds list-change notifications back while an update is open. BeginUpdate and EndUpdate bracket
 * the update, and only the last event held back is raised afterwards.
 */
using System.ComponentModel;

namespace Devart.SytaTor.SourceControl
{
	internal class BindingListEx<T> : BindingList<T>
	{
		#region Methods

		public void BeginUpdate()
		{
			_updateCount++;
		}

		public void EndUpdate()
		{
			_updateCount--;

			if (_pendingChangedEventArgs != null)
			{
				ListChangedEventArgs pending = _pendingChangedEventArgs;
				_pendingChangedEventArgs = null;
				// If the count is still above zero, OnListChanged stores the event as pending
				// again, so nested updates raise it only at the outermost EndUpdate.
				OnListChanged(pending);
			}
		}

		#endregion

		#region Event Handlers

		protected override void OnListChanged(ListChangedEventArgs e)
		{
			if (_updateCount == 0)
			{
				base.OnListChanged(e);
			}
			else
			{
				_pendingChangedEventArgs = e;
			}
		}

		#endregion

		#region Fields

		private int _updateCount;
		private ListChangedEventArgs _pendingChangedEventArgs;

		#endregion
	}
}
