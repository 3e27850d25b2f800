/*
 * Event data that carries an exception, fixed when the object is built, plus a Cancel flag that
 * any handler can set and the code raising the event can read back.
 */
using System;

namespace Devart.SytaTor.QueryBuilder
{
	//***************************************************************************************
	// class ErrorArgs
	//***************************************************************************************

	internal class ErrorArgs : EventArgs
	{
		System.Exception _exception;
		bool _cancel;

		public ErrorArgs(System.Exception ex) : base()
		{
			this.Exception = ex;
		}

		public System.Exception Exception
		{
			get {return this._exception;}
			private set {this._exception = value;}
		}

		/// <summary>
		/// A bool field, so this is false until a handler sets it.
		/// </summary>
		public bool Cancel
		{
			get {return this._cancel;}
			set {this._cancel = value;}
		}
	}
}
