using System;

namespace VelneNo.Editor
{
	/// <summary>
	/// Carries a path and a message; a handler sets Handled to report that it dealt with the event.
	/// </summary>
	internal class PathEventArgs : EventArgs
	{
		public PathEventArgs()
		{
		}
		#region Members
		/// <summary>
		/// The path
		/// </summary>
		public string Path;
		/// <summary>
		/// The message
		/// </summary>
		public string Message;
		/// <summary>
		/// Event handled
		/// </summary>
		public bool Handled;
		#endregion
	}
}
