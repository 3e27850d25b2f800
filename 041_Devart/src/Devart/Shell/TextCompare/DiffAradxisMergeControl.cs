/*
 * Shows two texts in an external merge application through COM instead of an embedded editor,
 * choosing the interop path by the engine's concrete type. SetTexts and SetTitles only store
 * values, so they must run before Create. Create builds a comparison, fills both panels, waits on
 * the comparison, issues the exit and quit calls, and then releases the COM objects. The Merge60
 * path passes texts through temporary files; the other paths pass text directly and apply
 * ReadOnly. Any other engine type makes Create throw NotSupportedException, as do zoom,
 * navigation, word wrap and similar view features.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Devart.Common;

namespace Devart.Shell.TextCompare
{
	sealed class DiffAradxisMergeControl : ITextCompareControl
	{
		private ITextCompareEngine eng;
		/// <summary>
		/// Applied to both panels only on the Merge65 and Merge70 paths.
		/// </summary>
		private bool readOnly;
		private string text1, text2;
		private string title1, title2;
		private FontSize fontValue;

		public DiffAradxisMergeControl(ITextCompareEngine engine)
		{
			this.eng = engine;
		}
		#region ITextCompareControl Members

		public event TextComparePropertyChangedEventHandler PropertyChanged;

		public TextCompareControlType ActiveEditorType
		{
			get { return TextCompareControlType.NativeTextBox; }
		}

		public FontSize FontValue
		{
			get { return this.fontValue; }
			set { this.fontValue = value; }
		}

		public bool ReadOnly
		{
			get { return this.readOnly; }
			set { this.readOnly = value; }
		}

		/// <summary>
		/// Differences are always shown; the setter ignores its value.
		/// </summary>
		public bool ShowDifferences
		{
			get { return true; }
			set { }
		}

		ITextCompareResults ITextCompareControl.DetailedContentDifferences
		{
			get { throw new NotSupportedException(); }
		}

		public TextCompareControlProperties Capabilities
		{
			get { return TextCompareControlProperties.None; }
		}

		/// <summary>
		/// Sessions are not tracked: the getter returns Guid.Empty and the setter ignores its
		/// value.
		/// </summary>
		Guid ITextCompareControl.SessionGuid
		{
			get { return Guid.Empty; }
			set { }
		}

		public void Create(IWin32Window parent)
		{
			// The Merge60 interface takes file paths. Each text is therefore written to a
			// temporary file named with a fresh GUID in the shell's temp directory.
			if (eng is DiffAraxisMergeEngine)
			{
				Guid g = Guid.Empty;
				string temp = ServiceManager.Shell.GetDirectory(ShellDirectoryType.Temp);
				UnsafeNativeMethods.CoCreateGuid(ref g);
				string file1 = Path.Combine(temp, g.ToString("B") + ".~text");
				using (StreamWriter writer = new StreamWriter(file1))
					writer.Write(this.text1);
				UnsafeNativeMethods.CoCreateGuid(ref g);
				string file2 = Path.Combine(temp, g.ToString("B") + ".~text");
				using (StreamWriter writer = new StreamWriter(file2))
					writer.Write(this.text2);

				// The calls run in order: start the comparison, wait for it to finish, issue the
				// exit and quit calls, and only then release the COM references.
				Araxis.Merge60.IApplication app = new Araxis.Merge60.Application() as Araxis.Merge60.IApplication;
				Araxis.Merge60.IFilesComparison cmp = app.NewFilesComparison();
				cmp.SetTitle(this.title1, this.title2, null);
				cmp.Compare(file1, file2, null);
				cmp.WaitForComparisonFinish();
				app.WaitForExit(true);
				app.Quit(true);
				app.WaitForComparisonFinish();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(cmp);
				cmp = null;
				System.Runtime.InteropServices.Marshal.ReleaseComObject(app);
				// The temporary files are removed only after both COM objects are released.
				File.Delete(file1);
				File.Delete(file2);
			}
			else if (eng is DiffAraxisMergeEngine65)
			{
				// Merge65 accepts panel text directly, so no temporary files are needed.
				// LineComparison is a property here but a method on Merge70.
				Araxis.Merge65.IApplication app = new Araxis.Merge65.Application() as Araxis.Merge65.IApplication;
				Araxis.Merge65.IFilesComparison cmp = app.NewFilesComparison();
				cmp.SetTitle(this.title1, this.title2, null);
				cmp.SetPanelText(0, this.text1);
				cmp.SetPanelText(1, this.text2);
				cmp.SetPanelReadOnly(0, this.readOnly);
				cmp.SetPanelReadOnly(1, this.readOnly);
				cmp.LineComparison = false;
				cmp.WaitForComparisonFinish();
				app.WaitForExit = true;
				app.Quit = true;
				app.WaitForComparisonFinish();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(cmp);
				cmp = null;
				System.Runtime.InteropServices.Marshal.ReleaseComObject(app);
			}
			else if (eng is DiffAraxisMergeEngine70)
			{
				Araxis.Merge70.IApplication app = new Araxis.Merge70.Application() as Araxis.Merge70.IApplication;
				Araxis.Merge70.IComparison cmp = app.NewTextComparison();
				cmp.SetTitle(this.title1, this.title2, null);
				cmp.SetPanelText(0, this.text1);
				cmp.SetPanelText(1, this.text2);
				cmp.SetPanelReadOnly(0, this.readOnly);
				cmp.SetPanelReadOnly(1, this.readOnly);
				// Failures from SetPanelLineNumbers are swallowed on this path so the comparison
				// still runs. The silent path makes the same calls without that guard.
				try
				{
					cmp.SetPanelLineNumbers(0, 0);
					cmp.SetPanelLineNumbers(1, 0);
				}
				catch { }
				cmp.LineComparison(false);
				cmp.WaitForComparisonFinish();
				app.WaitForExit(true);
				app.Quit(true);
				app.WaitForComparisonFinish();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(cmp);
				cmp = null;
				System.Runtime.InteropServices.Marshal.ReleaseComObject(app);
				app = null;
			}
			else if (eng is DiffAraxisMergeEngine70Silent)
			{
				// Uses the Application2 class rather than Application; the comparison steps match
				// the Merge70 path.
				Araxis.Merge70.IApplication app2 = new Araxis.Merge70.Application2() as Araxis.Merge70.IApplication;
				Araxis.Merge70.IComparison cmp = app2.NewTextComparison();
				cmp.SetTitle(this.title1, this.title2, null);
				cmp.SetPanelText(0, this.text1);
				cmp.SetPanelText(1, this.text2);
				cmp.SetPanelReadOnly(0, this.readOnly);
				cmp.SetPanelReadOnly(1, this.readOnly);
				cmp.SetPanelLineNumbers(0, 0);
				cmp.SetPanelLineNumbers(1, 0);
				cmp.LineComparison(false);
				cmp.WaitForComparisonFinish();
				app2.WaitForExit(true);
				app2.Quit(true);
				app2.WaitForComparisonFinish();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(cmp);
				cmp = null;
				System.Runtime.InteropServices.Marshal.ReleaseComObject(app2);
			}
			else
				throw new NotSupportedException();
		}

		public void SetTexts(string text1, string text2, IOptionGroup file1Options)
		{
			// Nothing reaches the application until Create reads these fields.
			this.text1 = text1;
			this.text2 = text2;
		}

		void ITextCompareControl.SetTitles(string title1, string title2)
		{
			// A null or empty title becomes a single space before it is passed to SetTitle.
			this.title1 = string.IsNullOrEmpty(title1) ? " " : title1;
			this.title2 = string.IsNullOrEmpty(title2) ? " " : title2;
		}

		void ITextCompareControl.ChangeZoom(int percent)
		{
			throw new NotSupportedException();
		}

		float ITextCompareControl.Zoom
		{
			get { throw new NotSupportedException(); }
		}

		bool ITextCompareControl.GoToDifference(int index)
		{
			throw new NotSupportedException();
		}

		void ITextCompareControl.SetLanguageService(SytaTor.ILanguageService languageService)
		{
			throw new NotSupportedException();
		}

		#endregion

		private void OnPropertyChanged(TextCompareControlProperties properties)
		{
			if (PropertyChanged != null)
				PropertyChanged(properties);
		}

		#region ITextCompareControl Members


		/// <summary>
		/// Line numbers, word wrap and white-space display can neither be read nor set on this
		/// control.
		/// </summary>
		public bool ShowLineNumbers { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

		public bool WordWrap { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		#endregion

		#region ITextCompareControl Members


		public bool ShowWhiteSpaces
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		#endregion
	}
}
