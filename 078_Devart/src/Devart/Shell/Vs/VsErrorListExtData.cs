/*
 * Wraps an IError as a Visual Studio ErrorTask for the error list: the constructor copies
 * category, position, file and text and hooks the task's Navigate and Help events.
 */
using System;
using EnvDTE;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Vs;

namespace Devart.Shell.Vs
{
	internal sealed class VsErrorListExtData
	{
		private ErrorTask task;
		private IError error;
		
		public VsErrorListExtData(IError error)
		{
			this.error = error;
			
			task = new ErrorTask();
			// Categories not listed leave the task's default category.
			switch (error.Category)
			{
				case ErrorCategory.Error:
				case ErrorCategory.Critical:
					task.ErrorCategory = TaskErrorCategory.Error;
					break;
				case ErrorCategory.Warning:
					task.ErrorCategory = TaskErrorCategory.Warning;
					break;
				case ErrorCategory.Message:
					task.ErrorCategory = TaskErrorCategory.Message;
					break;
			}
			
			//для VS строки и столбцы counted от 0
			task.Line = error.Line > 0 ? error.Line - 1 : 0;
			task.Column = error.Column > 0 ? error.Column - 1 : 0;
			task.Document = error.Moniker;
			
			task.Text = error.Description;
			
			task.Navigate += Navigate;
			task.Help += Help;
		}
		
		public ErrorTask ErrorTask
		{
			get { return task; }
		}

		public IError Error
		{
			get { return error; }
		}
		
		/// <summary>
		/// Finds what can show the error: its own provider, or else the document of an editor
		/// opened on its moniker. That provider is then given to every listed error with the same
		/// moniker, so later navigation reuses it. Exceptions are only traced.
		/// </summary>
		private void Navigate(object sender, EventArgs e)
		{
			try
			{
				IErrorProvider provider = null;
				
				if (error != null)
				{
					provider = error.ErrorProvider;
					
					if (provider == null && error.Moniker != null && error.Moniker.Length > 0)
					{
						var window = ServiceManager.UIShell.OpenEditor(error.Moniker, "Code", 
							error.EditorFactoryId, System.Text.Encoding.Default, null, null);
						
						if (window != null)
						{
							provider = window.Document as IErrorProvider;
							
							int count = ServiceManager.ErrorList.Count;
							for (int i = 0; i < count; i++)
                            {
								var err = ServiceManager.ErrorList[i];
								if (provider != null && err.Moniker == error.Moniker)
									err.ErrorProvider = provider;
							}
						}
					}
				}
				
				if (provider != null)
					provider.NavigateToError(error);
			}
			catch (Exception ex)
			{
                Devart.Shell.Utils.Tracer.WriteException(ex);
			}
		}
		
		private void Help(object sender, EventArgs e)
		{
            ServiceManager.Messages.ShowError(null, "Help is not available.");
		}
	}
}
