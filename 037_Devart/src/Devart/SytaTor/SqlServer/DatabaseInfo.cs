/*
 * Holds one database row for the grid and the detach script: its name, the user's detach options,
 * and the outcome status, message and open session count.
 */
using System;

namespace Devart.SytaTor.SqlServer {
	internal class DatabaseInfo {
		private bool _dropConnections;
		private string _name;
		private bool _updateStatistics;
		private OperationStatus _status;
		private string _errorMessage;
		private int _openedConnectionsCount;
		private EventHandler _onChanged;

		public string Name {
			get { return _name; }
			set { _name = value; }
		}
		public bool DropConnections {
			get { return _dropConnections; }
			set {
				// Only DropConnections raises Changed, and only when the value really changes.
				// Setting the same value, or setting any other property, notifies no one.
				if (value != _dropConnections) {
					_dropConnections = value;
					if (_onChanged != null) _onChanged.Invoke(this, EventArgs.Empty);
				}
			}
		}
		public bool UpdateStatistics {
			get { return _updateStatistics; }
			set { _updateStatistics = value; }
		}
		public OperationStatus Status {
			get { return _status; }
			set { _status = value; }
		}
		public string ErrorMessage {
			get { return _errorMessage; }
			set { _errorMessage = value; }
		}
		public int OpenedConnectionsCount {
			get { return _openedConnectionsCount; }
			set { _openedConnectionsCount = value; }
		}
		public event EventHandler Changed {
			add { this._onChanged += value; }
			remove { this._onChanged -= value; }
		}
	}
}
