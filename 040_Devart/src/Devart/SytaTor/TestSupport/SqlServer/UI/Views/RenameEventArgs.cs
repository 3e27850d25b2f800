/*
 * Cancelable arguments for a rename: they carry the tree node model and the proposed name, and a
 * handler can veto it through Cancel.
 */
using System;
using System.ComponentModel;
using Devart.SytaTor.TestSupport.SqlServer.UI.Models;

namespace Devart.SytaTor.TestSupport.SqlServer.UI.Views
{
	public class RenameEventArgs : CancelEventArgs
	{
		private String _newName;
		private TreeNodeModel _model;

		public String NewName
		{
			get
			{
				return _newName;
			}
			set
			{
				_newName = value;
			}
		}

		public TreeNodeModel Model
		{
			get
			{
				return _model;
			}
			set
			{
				_model = value;
			}
		}
	}
}
