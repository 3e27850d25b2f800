/*
 * Adapts one IError to a Visual Studio ErrorTask for the task list. At construction it copies the
 * category, position, moniker and description into the task. It also handles the task's navigation
 * and help requests.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Devart.Shell.Utils;

namespace Devart.Shell.Vs
{
	sealed class ErrorTaskItem
	{
		private ErrorTask _errorTask;
		private IError _providerError;

		public ErrorTaskItem(IError error)
		{
			_providerError = error;

			_errorTask = new ErrorTask();

			// Critical and Error both map to TaskErrorCategory.Error. Any other category leaves
			// the task's default.
			switch(error.Category)
			{
				case ErrorCategory.Critical:
				case ErrorCategory.Error:
					_errorTask.ErrorCategory = TaskErrorCategory.Error;
					break;
				case ErrorCategory.Warning:
					_errorTask.ErrorCategory = TaskErrorCategory.Warning;
					break;
				case ErrorCategory.Message:
					_errorTask.ErrorCategory = TaskErrorCategory.Message;
					break;
			}

			_errorTask.Line = error.Line > 0 ? error.Line-1 : 0;
			_errorTask.Column = error.Column > 0 ? error.Column-1 : 0;
			_errorTask.Document = error.Moniker;
			_errorTask.Text = error.Description;
			_errorTask.Navigate+= new EventHandler(HandleTaskNavigate);
			_errorTask.Help+=new EventHandler(HandleTaskHelp);
		}

		public ErrorTask Task
		{
			get
			{
				return _errorTask;
			}
		}

		public IError ProviderError
		{
			get
			{
				return _providerError;
			}
		}

		/// <summary>
		/// If the error has no provider but has a moniker, opens its file in the "Code" view. If
		/// the opened document is an IErrorProvider, it is set on every listed error with that
		/// moniker, so later navigations skip opening. Any exception is traced and not rethrown.
		/// </summary>
		private void HandleTaskNavigate(object sender, EventArgs args)
		{
			try
			{
				IErrorProvider errorProvider= null;
				if(_providerError != null)
				{
					errorProvider = _providerError.ErrorProvider;
					if(errorProvider == null && _providerError.Moniker != null && _providerError.Moniker != String.Empty)
					{
						IDocumentWindow document= ServiceManager.UIShell.OpenEditor(_providerError.Moniker, "Code",
							_providerError.EditorFactoryId, System.Text.Encoding.Default, null, null);
						if(document != null)
						{
							errorProvider = document.Document as IErrorProvider;
							int c = ServiceManager.ErrorList.Count;
							for(int i = 0; i<c; i++) {
								IError err = ServiceManager.ErrorList[i];
								if(err.Moniker == _providerError.Moniker)
								{
									err.ErrorProvider = errorProvider;
								}
							}
						}
					}
				}
				if(errorProvider != null)
				{
					errorProvider.NavigateToError(_providerError);
				}
				
			}
			catch(Exception ex)
			{
				Tracer.WriteException(ex);
			}
		}

		private void HandleTaskHelp(object sender, EventArgs e)
		{
			// Help always shows the same message.
			ServiceManager.Messages.ShowError(null, "Help is not available.");
		}
	}
}
