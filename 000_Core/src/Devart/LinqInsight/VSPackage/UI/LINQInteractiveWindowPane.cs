using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Devart.LinqInsight.Implementation;
using Devart.LinqInsight.Roslyn;
using Microsoft.VisualStudio.Shell;

namespace Devart.LinqInsight.VSPackage.UI
{
	/// <summary>
	/// The LINQ Interactive tool window: it shows the code that the query at the caret runs, and
	/// what it answers.
	/// </summary>
	[Guid("7C2B9E41-6A3D-4F58-B1E0-2D4C6A8F9B13")]
	public sealed class LINQInteractiveWindowPane : ToolWindowPane, IQueryExecutorClient
	{
		private readonly QueryResultView view = new QueryResultView();

		public LINQInteractiveWindowPane() : base(null)
		{
			Caption = "LINQ Interactive";
		}

		public override IWin32Window Window
		{
			get { return view; }
		}

		/// <summary>
		/// A run waits for the solution's build.
		/// </summary>
		internal void RWVlo0qTju()
		{
			view.ShowResult(null, null, "Building...");
		}

		/// <summary>
		/// The build that a run waited for failed.
		/// </summary>
		internal void IQYlNyf7jt()
		{
			view.ShowResult(null, null, "Build failed.");
		}

		/// <summary>
		/// Finds the query of the source, shows its code, compiles and runs it, and shows its value
		/// or its compile errors.
		/// </summary>
		internal void jLnlEJapBd(SourceCodeInfo sourceCode)
		{
			if (!(sourceCode.Tag is RoslynAdapter))
			{
				view.ShowResult(null, null, "The source of this project cannot be analysed.");
				return;
			}
			try
			{
				IQueryExecutor executor = RoslynQueryExecutorFactory.Instance.CreateQueryExecutor(this, null, sourceCode);
				ExecutionBlock block = executor.Prepare(CancellationToken.None);
				if (block == null)
					return;
				CompilerErrorCollection errors;
				string assembly = executor.Compile(block, CancellationToken.None, out errors);
				if (errors != null && errors.Count > 0)
				{
					view.ShowResult(block.DisplayCode, null, string.Join(Environment.NewLine, errors.Cast<CompilerError>().Select(e => e.Line + ": " + e.ErrorText)));
					return;
				}
				object result = executor.Execute(assembly, block);
				var rows = result as IEnumerable;
				view.ShowResult(block.DisplayCode, rows == null || result is string ? new[] { result } : rows.Cast<object>(), null);
			}
			catch (Exception exception)
			{
				view.ShowResult(null, null, exception.Message);
			}
		}

		/// <summary>
		/// Asks which query to run when the caret is on none of several.
		/// </summary>
		public int SelectQuery(List<string> queries)
		{
			using (var form = new Form { Text = "Select a query", Width = 500, Height = 300, StartPosition = FormStartPosition.CenterParent })
			using (var list = new ListBox { Dock = DockStyle.Fill })
			{
				list.Items.AddRange(queries.Cast<object>().ToArray());
				list.DoubleClick += (sender, e) => form.DialogResult = DialogResult.OK;
				form.Controls.Add(list);
				return form.ShowDialog() == DialogResult.OK ? list.SelectedIndex : -1;
			}
		}
	}
}
