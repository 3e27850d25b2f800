#pragma warning disable 1591

namespace DocumentCategories
{
	using System;
	
	using Devart.Shell;
	using Devart.SytaTor;
	
	
	/// <summary>
	/// Represents a helper class that handles category changing events.
	/// </summary>
	internal class DocumentCategoryWatcher : IDisposable
	{
		
		// The current document.
		private IDocument owner;
		
		// The connection whose category changes are watched.
		private IDataConnection connection;
		
		// Raised when the category of the connection changes.
		public event EventHandler<EventArgs<Guid>> SelectedCategoryChanged;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DocumentCategoryWatcher"/> class.
		/// </summary>
		/// <param name="owner">An owner document.</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public DocumentCategoryWatcher(IDocument owner)
		{
			this.owner = owner;
		}
		
		/// <summary>
		/// Releases the resources occupied by this object.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			// Unsubscribing first keeps the connection from holding a reference to this watcher
			// through its event.
			Disconnect();
			this.owner = null;
		}
		
		/// <summary>
		/// Subscribes to connection events.
		/// </summary>
		/// <param name="newValue">The connection to watch.</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Connect(IDataConnection newValue)
		{
			Disconnect();
			this.connection = newValue;
			// Disconnect runs first, so at most one connection is watched and the previous one
			// stops raising events here. A null value throws at this line after the old connection
			// has already been released.
			this.connection.CategoryChanged += new EventHandler(this.CategoryChanged_Changed);
		}
		
		/// <summary>
		/// Unsubscribes from connection events.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Disconnect()
		{
			if (this.connection != null) {
				// Removal works with a new delegate instance because delegates built on the same
				// method and target compare equal.
				this.connection.CategoryChanged -= new EventHandler(this.CategoryChanged_Changed);
				this.connection = null;
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CategoryChanged_Changed(object sender, EventArgs e)
		{
			if (this.SelectedCategoryChanged != null) {
				// The category id is read from the watched connection, not from the sender; the
				// handler only runs while subscribed, so the connection is set at this point.
				SelectedCategoryChanged(sender, new EventArgs<Guid>(this.connection.CategoryId));
			}
			// The document window is told after the listeners have run, and only if one exists.
			if ((this.owner.Window != null)) {
				this.owner.Window.OnDocumentStateChanged();
			}
		}
	}
}

#pragma warning restore 1591
