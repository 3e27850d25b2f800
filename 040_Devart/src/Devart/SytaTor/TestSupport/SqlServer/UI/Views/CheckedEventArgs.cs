/*
 * Event arguments that carry a check box's new state. The two subclasses add the model that was
 * toggled, either a tree node model or a test view model, so handlers know which item changed.
 */
using System;
using Devart.SytaTor.TestSupport.SqlServer.UI.Models;

namespace Devart.SytaTor.TestSupport.SqlServer.UI.Views
{
	public class CheckedEventArgs : EventArgs
	{
		private bool _newCheckState;

		public bool NewCheckState
		{
			get
			{
				return this._newCheckState;
			}
			set
			{
				this._newCheckState = value;
			}
		}
	}

	public class TestNodeCheckedEventArgs : CheckedEventArgs
	{
		private TreeNodeModel _model;
		
		public TreeNodeModel Model
		{
			get
			{
				return this._model;
			}
			set
			{
				this._model = value;
			}
		}
	}

	public class TestCheckedEventArgs : CheckedEventArgs
	{
		private TestViewModel _model;

		public TestViewModel Model
		{
			get
			{
				return this._model;
			}
			set
			{
				this._model = value;
			}
		}
	}
}
