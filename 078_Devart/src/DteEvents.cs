/*
 * Provides five window and document events. Private handlers that receive an EnvDTE window or
 * document raise them. Subscribers get only this object as sender and EventArgs.Empty, so the
 * affected window or document is not passed on.
 */
using System;
using Devart.Shell.Vs;

internal sealed class DteEvents : IVsDteEvents
{
	public event EventHandler DocumentClosing;

	public event EventHandler DocumentOpened;

	public event EventHandler DocumentSaved;

	public event EventHandler WindowClosing;

	public event EventHandler WindowCreated;

	/// <summary>
	/// The null check makes raising the event a no-op when nothing has subscribed.
	/// </summary>
	private void OnWindowCreated(EnvDTE.Window window)
	{
		if (this.WindowCreated != null)
		{
			this.WindowCreated(this, EventArgs.Empty);
		}
	}

	private void OnWindowClosing(EnvDTE.Window window)
	{
		if (this.WindowClosing != null)
		{
			this.WindowClosing(this, EventArgs.Empty);
		}
	}

	private void OnDocumentSaved(EnvDTE.Document document)
	{
		if (this.DocumentSaved != null)
		{
			this.DocumentSaved(this, EventArgs.Empty);
		}
	}

	private void OnDocumentOpened(EnvDTE.Document document)
	{
		if (this.DocumentOpened != null)
		{
			this.DocumentOpened(this, EventArgs.Empty);
		}
	}

	private void OnDocumentClosing(EnvDTE.Document document)
	{
		if (this.DocumentClosing != null)
		{
			this.DocumentClosing(this, EventArgs.Empty);
		}
	}
}
