/*
 * Feeds errors into the Visual Studio error list through an ErrorListProvider. Each IError becomes
 * an ErrorTask whose category is mapped from the error's own and whose document is a normalized
 * moniker, and adding shows the list. Removal by moniker, or by a provider that is also a
 * document, normalizes the same way, so it matches the tasks created here. Once Unload has run,
 * adding is ignored, while clearing and removal keep working.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;

using Microsoft.Win32;

using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;

using Devart.Shell;
using Devart.Shell.Controls;
using ErrorListToolWindows;
using Microsoft.VisualStudio.Shell;
namespace ErrorListServices
{
    internal class ErrorListService : IErrorListService, IService
    {
        private EnvDTE80.DTE2 dte;
        private DTEEvents dteEvents;
        private Dictionary<string, int> errorCounts;
        private ErrorListWindow window;
        private bool isShuttingDown;
        private ErrorListProvider errorListProvider;
        private object syncRoot;

        public void Add(IList<IError> errors)
        {
            // After Unload the whole batch is dropped; a null list throws from the foreach, and an
            // empty one still shows the list.
            if (this.isShuttingDown)
            {
                return;
            }
            foreach (IError current in errors)
            {
                Add(current);
            }
            // Each single Add has already shown the list; this call shows it once more after the
            // batch.
            this.errorListProvider.Show();
        }

        public void Add(IError error)
        {
            if (this.isShuttingDown)
            {
                return;
            }
            this.AddTask(error);
            this.errorListProvider.Show();
        }

        public void Clear()
        {
            // Not guarded by the shutdown flag, so it still empties the provider after Unload.
            this.errorListProvider.Tasks.Clear();
        }

        public int Count
        {
            get
            {
                return this.window.GetErrorList().ErrorItems.Count;
            }
        }

        public event EventHandler<ErrorListEventArgs> ErrorsAdded
        {
            add
            {
            }
            remove
            {
            }
        }

        public event EventHandler<ErrorListEventArgs> ErrorsChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        public event EventHandler<ErrorListEventArgs> ErrorsRemoved
        {
            add
            {
            }
            remove
            {
            }
        }

        public void ForEach(Predicate<IError> action)
        {
        }

        public void RemoveError(IError error)
        {
        }

        public void RemoveErrors(Predicate<IError> criteria)
        {
        }

        public void RemoveErrors(string moniker)
        {
            // Normalized here because the stored Document values were normalized in
            // CreateErrorTask; a null moniker throws from Replace.
            moniker = NormalizeMoniker(moniker);
            for (int i = 0; i < this.errorListProvider.Tasks.Count; i++)
            {
                if (this.errorListProvider.Tasks[i].Document == moniker)
                {
                    // Decrementing i keeps the index in place, so the task that shifts into slot i
                    // is checked too: with two matching tasks, i=0 removes the first, i drops to
                    // -1, the loop raises it to 0, and the second is removed.
                    this.errorListProvider.Tasks.RemoveAt(i--);
                }
            }
        }

        public void RemoveErrors(IErrorProvider provider)
        {
            IDocument document = provider as IDocument;
            // Providers that are not documents remove nothing.
            if (document != null)
            {
                RemoveErrors(document.Moniker);
            }
        }

        public void SelectError(IError error)
        {
        }

        public void SortErrors(Comparison<IError> comparison)
        {
        }

        public object SyncRoot
        {
            get
            {
                return this.syncRoot;
            }
        }

        public IWindow Window
        {
            get
            {
                return this.window;
            }
        }

        public IError this[int index]
        {
            get
            {
                return null;
            }
        }

        private void AddTask(IError error)
        {
            ErrorTask errorTask = this.CreateErrorTask(error);
            this.errorListProvider.Tasks.Add(errorTask);
        }

        private static string NormalizeMoniker(string moniker)
        {
            // Every backslash becomes a hyphen, so C:\a\b.sql becomes C:-a-b.sql.
            return moniker.Replace('\\', '-');
        }

        private ErrorTask CreateErrorTask(IError error)
        {
            TaskErrorCategory errorCategory = TaskErrorCategory.Error;
            // Error, Fatal and Info map to the list's Error category, Warning to Warning, and
            // Message and None to Message; any other value keeps the Error default.
            switch (error.Category)
            {
                case ErrorCategory.Error:
                case ErrorCategory.Fatal:
                case ErrorCategory.Info:
                    errorCategory = TaskErrorCategory.Error;
                    break;
                case ErrorCategory.Warning:
                    errorCategory = TaskErrorCategory.Warning;
                    break;
                case ErrorCategory.Message:
                case ErrorCategory.None:
                    errorCategory = TaskErrorCategory.Message;
                    break;
            }
            // Every task is filed under build/compile with line and column 0, so only the text and
            // the document come from the error.
            return new ErrorTask
            {
                ErrorCategory = errorCategory,
                Category = TaskCategory.BuildCompile,
                Text = error.Description,
                Document = NormalizeMoniker(error.Moniker),
                Line = 0,
                Column = 0
            };
        }

        public void Unload()
        {
            this.OnBeginShutdown();
        }

        private void OnBeginShutdown()
        {
            // Only this flag is set; the provider and its tasks are left as they are.
            this.isShuttingDown = true;
        }
    }
}
