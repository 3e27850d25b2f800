/*
 * Wraps an IError as a shell ErrorTask so it can appear in the task list. The constructor maps the
 * category, converts line and column to zero-based values, and copies the document and text. It
 * also wires navigation: if the error has no provider, the handler opens the error's file in an
 * editor, takes the opened document as provider, and stores it on every listed error with the same
 * moniker. It then asks that provider to navigate to the error.
 */
using System;
using Microsoft.VisualStudio.Shell;
using Devart.Shell;

internal sealed class ErrorTaskWrapper
{
	private ErrorTask _task;
	private IError _error;

	public ErrorTaskWrapper(IError error)
	{
		_error = error;

		_task = new ErrorTask();

		switch (error.Category)
		{
			// Exceptoin and Error both become task errors.
			case ErrorCategory.Exceptoin:
			case ErrorCategory.Error:
				_task.ErrorCategory = TaskErrorCategory.Error;
				break;
			case ErrorCategory.Warning:
				_task.ErrorCategory = TaskErrorCategory.Warning;
				break;
			case ErrorCategory.Message:
				_task.ErrorCategory = TaskErrorCategory.Message;
				break;
		}

		_task.Line     = (error.Line   > 0) ? (error.Line - 1  ) : 0;
		_task.Column   = (error.Column > 0) ? (error.Column - 1) : 0;
		_task.Document = error.Moniker;
		_task.Text     = error.Description;
		_task.Navigate += delegate(object sender, EventArgs e)
		{
			try
			{
				IErrorProvider provider = null;
				if (_error != null)
				{
					provider = _error.ErrorProvider;

					// A null or empty moniker leaves the provider null, so nothing is navigated.
					if (provider == null && _error.Moniker != null && _error.Moniker != "")
					{
						IDocumentWindow doc = ServiceManager.UIShell.OpenEditor(_error.Moniker, "Code", _error.EditorFactoryId, System.Text.Encoding.Default, null, null);
						if (doc != null)
						{
							provider = doc.Document as IErrorProvider;
							int count = ServiceManager.ErrorList.Count;
							// Errors from the same file share the one provider found here, so
							// later navigations skip reopening the editor.
							for (int i = 0; i < count; ++i)
							{
								IError err = ServiceManager.ErrorList[i];
								if (err.Moniker == _error.Moniker)
									err.ErrorProvider = provider;
							}
						}
					}
				}
				if (provider != null)
					provider.NavigateToError(_error);
			}
			catch (Exception ex)
			{
				// Failures are only traced, so a broken navigation never reaches the shell's event
				// caller.
				Devart.Shell.Utils.Tracer.WriteException(ex);
			}
		};
		_task.Help += delegate(object sender, EventArgs e)
		{
			ServiceManager.Messages.ShowError(null, "Help is not available.");
		};
	}

	public ErrorTask ErrorTask
	{
		get { return _task; }
	}

	public IError Error
	{
		get { return _error; }
	}
}
