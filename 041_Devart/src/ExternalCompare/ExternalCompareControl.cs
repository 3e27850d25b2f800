/*
 * Holds the texts, titles and read-only flag that callers supply, and shows them in a separate
 * external compare application through COM. SetTexts and SetLabels only store values in fields.
 * Create does the real work and reads those fields, so they must be called before it. Create picks
 * a branch by the engine's runtime type, creates the application and a session, sets titles and
 * texts, calls their methods, and then releases both COM objects. Most other members return fixed
 * values or throw NotSupportedException. The PropertyChanged event keeps its handlers with a
 * lock-free compare-and-swap loop.
 */
#pragma warning disable 108,162,219,429,437,464,649,693
using Devart.Common;
using Devart.SytaTor;
using Devart.Shell;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ExternalCompare
{
	/// <summary>
	/// Compare control that opens the texts in an external Araxis Merge window
	/// </summary>
	internal sealed class ExternalCompareControl : ITextCompareControl
	{
		/// <summary>
		/// The Merge60 branch passes this constant to GetDirectory to get the folder where the two
		/// temporary text files are written.
		/// </summary>
		private const ShellDirectoryType TempDirectoryType = (ShellDirectoryType)2;
		
		/// <summary>
		/// Set once in the constructor; only Create reads it, and only its runtime type matters
		/// there.
		/// </summary>
		private ITextCompareEngine engine;
		
		/// <summary>
		/// Passed to WWV28ORFOP for both sides in every branch except Merge60, which never reads
		/// it.
		/// </summary>
		private bool readOnly;
		
		/// <summary>
		/// Stays null until SetTexts is called; Create hands it to side 0 or writes it to the first
		/// file.
		/// </summary>
		private string leftText;
		
		private string rightText;
		
		/// <summary>
		/// Stays null until SetLabels is called, which replaces a null or empty name with a single
		/// space.
		/// </summary>
		private string leftTitle;
		
		private string rightTitle;
		
		private TextComparePropertyChangedEventHandler propertyChanged;
		
		/// <summary>
		/// Only stored and returned by FontValue; Create never passes it to the external
		/// application.
		/// </summary>
		private FontSize fontSize;
		
		
		/// <summary>
		/// Araxis Merge engine wrapper
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ExternalCompareControl(ITextCompareEngine engine)
		{
			this.engine = engine;
		}
		
		
		/// <summary>
		/// Araxis does not support plugin property change event
		/// </summary>
		public event TextComparePropertyChangedEventHandler PropertyChanged
		{
			[MethodImpl(MethodImplOptions.NoInlining)] add
			{
				// Reads the current delegate and builds the combined one. CompareExchange stores
				// it only if the field still holds the value that was read; otherwise the loop
				// retries with the newer value, so a concurrent add or remove is not lost.
				TextComparePropertyChangedEventHandler textComparePropertyChangedEventHandler = propertyChanged;
				TextComparePropertyChangedEventHandler textComparePropertyChangedEventHandler2;
				do
				{
					textComparePropertyChangedEventHandler2 = textComparePropertyChangedEventHandler;
					TextComparePropertyChangedEventHandler value2 = (TextComparePropertyChangedEventHandler)Delegate.Combine(textComparePropertyChangedEventHandler2, value);
					textComparePropertyChangedEventHandler = Interlocked.CompareExchange<TextComparePropertyChangedEventHandler>(ref propertyChanged, value2, textComparePropertyChangedEventHandler2);
				}
				while ((object)textComparePropertyChangedEventHandler != (object)textComparePropertyChangedEventHandler2);
			}
			[MethodImpl(MethodImplOptions.NoInlining)] remove
			{
				TextComparePropertyChangedEventHandler textComparePropertyChangedEventHandler = propertyChanged;
				TextComparePropertyChangedEventHandler textComparePropertyChangedEventHandler2;
				do
				{
					textComparePropertyChangedEventHandler2 = textComparePropertyChangedEventHandler;
					// Same retry loop as add, but built with Delegate.Remove.
					TextComparePropertyChangedEventHandler value2 = (TextComparePropertyChangedEventHandler)Delegate.Remove(textComparePropertyChangedEventHandler2, value);
					textComparePropertyChangedEventHandler = Interlocked.CompareExchange<TextComparePropertyChangedEventHandler>(ref propertyChanged, value2, textComparePropertyChangedEventHandler2);
				}
				while ((object)textComparePropertyChangedEventHandler != (object)textComparePropertyChangedEventHandler2);
			}
		}
		
		
		/// <summary>
		/// No custom editor support
		/// </summary>
		public TextCompareControlType ActiveEditorType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				return default(TextCompareControlType);
			}
		}
		
		
		/// <summary>
		/// Font size
		/// </summary>
		public FontSize FontValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				return fontSize;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]set
			{
				fontSize = value;
			}
		}
		
		
		/// <summary>
		/// Sets the state of the editors
		/// </summary>
		public bool ReadOnly
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				return readOnly;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]set
			{
				readOnly = value;
			}
		}
		
		
		/// <summary>
		/// Diff graph displaying
		/// </summary>
		public bool ShowDifferences
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				// Always reports true, and the setter discards its value.
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]set
			{
			}
		}
		
		
		/// <summary>
		/// Compare results are not available from the external tool
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ITextCompareResults GetResults()
		{
			throw new NotSupportedException();
		}
		
		
		/// <summary>
		/// No expanding support
		/// </summary>
		public TextCompareControlProperties Capabilities
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				return default(TextCompareControlProperties);
			}
		}
		
		
		/// <summary>
		/// Line numbers visibility
		/// </summary>
		public bool ShowLineNumbers
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
                // Both accessors throw, so even reading the value fails; WordWrap and
                // ShowWhiteSpaces behave the same way.
                throw new NotSupportedException();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]set
			{
                throw new NotSupportedException();
			}
		}
		
		
		/// <summary>
		/// Word wrap state
		/// </summary>
		public bool WordWrap
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                throw new NotSupportedException();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                throw new NotSupportedException();
            }
		}
				
		
		/// <summary>
		/// Unique control identifier
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Guid GetControlId()
		{
			// Always Guid.Empty, because SetControlId discards whatever id it is given.
			return Guid.Empty;
		}
		
		
		/// <summary>
		/// Unique control identifier
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetControlId(Guid id)
		{
		}
		
		
		/// <summary>
		/// Starts editor
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Create(IWin32Window hostWindow)
		{
			// The engine types are tested in order. An engine that matches none of them reaches
			// the last check and gets NotSupportedException.
			if (engine is Merge60Engine)
			{
				Guid guid = Guid.Empty;
				string directory = ServiceManager.Shell.GetDirectory(TempDirectoryType);
				// CoCreateGuid fills the same variable again at each call, which gives the two
				// files different names; format "B" writes the GUID as 32 hex digits in braces.
				UnsafeNativeMethods.CoCreateGuid(ref guid);
				string text = global::System.IO.Path.Combine(directory, guid.ToString("B") + ".~text");
				// The using block closes the writer before the external application is given the
				// path, so the text is flushed to disk by then.
				using (global::System.IO.StreamWriter streamWriter = new global::System.IO.StreamWriter(text))
				{
					streamWriter.Write(leftText);
				}
				UnsafeNativeMethods.CoCreateGuid(ref guid);
				string text2 = global::System.IO.Path.Combine(directory, guid.ToString("B") + ".~text");
				using (global::System.IO.StreamWriter streamWriter2 = new global::System.IO.StreamWriter(text2))
				{
					streamWriter2.Write(rightText);
				}
				// The "as" cast yields null if the object lacks the interface, and the next call
				// would then throw NullReferenceException.
				IMerge60Application application = new Araxis.Merge60.Application() as IMerge60Application;
				ComparisonSession windowInstance = application.S0I2TIR3AH();
				windowInstance.prV22FwvlP(leftTitle, rightTitle, null);
				// Only this branch compares files by path; the other branches pass the strings
				// directly through Pjs2o2YlHP.
				windowInstance.Compare(text, text2, null);
				windowInstance.uRe2ydNFDv();
				application.vNYZoaXAio(true);
				application.i7WZ0UpsLK(true);
				application.uRe2ydNFDv();
				// The session is released before the application that created it, and each wrapper
				// is released once.
				Marshal.ReleaseComObject(windowInstance);
				windowInstance = null;
				Marshal.ReleaseComObject(application);
				// Both files are deleted as soon as the calls above return, so the paths exist
				// only while Create runs.
				global::System.IO.File.Delete(text);
				global::System.IO.File.Delete(text2);
			}
			else if (engine is Merge65Engine)
			{
				IMerge65Application application3 = new Araxis.Merge65.Application() as IMerge65Application;
				IMerge65Session windowInstance3 = application3.S0I2TIR3AH();
				windowInstance3.prV22FwvlP(leftTitle, rightTitle, null);
				// Index 0 receives the left text and index 1 the right text, matching the order of
				// the titles.
				windowInstance3.Pjs2o2YlHP(0, leftText);
				windowInstance3.Pjs2o2YlHP(1, rightText);
				windowInstance3.WWV28ORFOP(0, readOnly);
				windowInstance3.WWV28ORFOP(1, readOnly);
				// The Merge65 interface exposes r4C21s2t7O, vNYZoaXAio and i7WZ0UpsLK as settable
				// properties, while the Merge70 interface takes the same values as method
				// arguments.
				windowInstance3.r4C21s2t7O = false;
				windowInstance3.uRe2ydNFDv();
				application3.vNYZoaXAio = true;
				application3.i7WZ0UpsLK = true;
				application3.uRe2ydNFDv();
				Marshal.ReleaseComObject(windowInstance3);
				windowInstance3 = null;
				Marshal.ReleaseComObject(application3);
			}
			else if (engine is Merge70Engine)
			{
				IMerge70Application application5 = new Araxis.Merge70.Application() as IMerge70Application;
				IMerge70Session compareDocument = application5.tf62V7noKx();
				compareDocument.prV22FwvlP(leftTitle, rightTitle, null);
				compareDocument.Pjs2o2YlHP(0, leftText);
				compareDocument.Pjs2o2YlHP(1, rightText);
				compareDocument.WWV28ORFOP(0, readOnly);
				compareDocument.WWV28ORFOP(1, readOnly);
				// Any exception from either ATu2K6g1Xo call is swallowed and Create goes on; in
				// the Merge70SecondaryEngine branch the same calls have no catch, so a failure
				// there propagates.
				try
				{
					compareDocument.ATu2K6g1Xo(0, 0);
					compareDocument.ATu2K6g1Xo(1, 0);
				}
				catch
				{
				}
				compareDocument.r4C21s2t7O(false);
				compareDocument.uRe2ydNFDv();
				application5.vNYZoaXAio(true);
				application5.i7WZ0UpsLK(true);
				application5.uRe2ydNFDv();
				Marshal.ReleaseComObject(compareDocument);
				compareDocument = null;
				Marshal.ReleaseComObject(application5);
				application5 = null;
			}
			else
			{
				if (!(engine is Merge70SecondaryEngine))
				{
					throw new NotSupportedException();
				}
				// This branch creates Application2 rather than Application but casts it to the
				// same interface and runs the same steps.
				IMerge70Application application7 = new Araxis.Merge70.Application2() as IMerge70Application;
				IMerge70Session compareDocument3 = application7.tf62V7noKx();
				compareDocument3.prV22FwvlP(leftTitle, rightTitle, null);
				compareDocument3.Pjs2o2YlHP(0, leftText);
				compareDocument3.Pjs2o2YlHP(1, rightText);
				compareDocument3.WWV28ORFOP(0, readOnly);
				compareDocument3.WWV28ORFOP(1, readOnly);
				compareDocument3.ATu2K6g1Xo(0, 0);
				compareDocument3.ATu2K6g1Xo(1, 0);
				compareDocument3.r4C21s2t7O(false);
				compareDocument3.uRe2ydNFDv();
				application7.vNYZoaXAio(true);
				application7.i7WZ0UpsLK(true);
				application7.uRe2ydNFDv();
				Marshal.ReleaseComObject(compareDocument3);
				compareDocument3 = null;
				Marshal.ReleaseComObject(application7);
			}
		}
		
		
		/// <summary>
		/// Sets source data
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetTexts(string compareText, string referenceText, IOptionGroup compareOptions)
		{
			// compareOptions is ignored; the texts are only kept until Create runs.
			leftText = compareText;
			rightText = referenceText;
		}
		
		
		/// <summary>
		/// Sets document names
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetLabels(string firstName, string secondName)
		{
			// A null or empty name becomes a single space, so SetLabels(null, "B") stores " " and
			// "B"; a name made only of spaces is kept as given.
			leftTitle = ((firstName == null || firstName.Length == 0) ? " " : firstName);
			rightTitle = ((secondName == null || secondName.Length == 0) ? " " : secondName);
		}

		
		/// <summary>
		/// Not supported
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetEditorIndex(int index)
        {
            throw new NotSupportedException();
        }
		
		
		/// <summary>
		/// Not supported
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public float GetZoom()
		{
			throw new NotSupportedException();
		}
		
		
		/// <summary>
		/// Not supported
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsPanelVisible(int panel)
		{
			throw new NotSupportedException();
		}
		
		
		/// <summary>
		/// Language support is not available
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetLanguageService(ILanguageService languageService)
		{
            throw new NotSupportedException();
		}

        public bool ShowWhiteSpaces
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                throw new NotSupportedException();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                throw new NotSupportedException();
            }
        }
				
		
		/// <summary>
		/// Notification message helper
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnPropertyChanged(TextCompareControlProperties properties)
		{
			// Invokes every subscribed handler in the combined delegate; with no subscribers the
			// field is null and nothing happens.
			if (propertyChanged != null)
			{
				propertyChanged(properties);
			}
		}
	}
}
