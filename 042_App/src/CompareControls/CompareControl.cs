/*
 * Presents two texts side by side by handing them to an external compare application over COM,
 * instead of drawing them itself. The caller sets texts and titles first. Create then writes each
 * text to its own temp file and picks a COM branch from the concrete type of the engine given to
 * the constructor; the engine's CreateCompareControl passes itself as that engine. Each branch
 * opens a comparison of the two files, names and shows both panels, sets ignore-whitespace and
 * ignore-case on the application, and releases its COM objects. Many of the other members return
 * fixed values or throw NotSupportedException.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;

namespace CompareControls
{
    internal sealed class CompareControl : Devart.Shell.ITextCompareControl
    {
        /// <summary>
        /// Engine that created this control. Create tests its concrete type to choose the COM
        /// application class, and throws NotSupportedException when it matches none of the four
        /// engine types.
        /// </summary>
        private ITextCompareEngine              engine;
        private bool                            readOnly;
        /// <summary>
        /// Texts to compare, null until SetTexts runs. Create writes these fields to the temp
        /// files, so SetTexts must be called before Create.
        /// </summary>
        private String                          leftText = null;
        private String                          rightText = null;
        /// <summary>
        /// Panel titles. SetTitles stores a single space in place of a null or empty title, and
        /// Create passes these values as panel names, so SetTitles must also come before Create.
        /// </summary>
        private String                          leftTitle = null;
        private String                          rightTitle = null;
        /// <summary>
        /// Backing delegate for PropertyChanged. The add and remove accessors below replace it
        /// atomically instead of taking a lock.
        /// </summary>
        private TextComparePropertyChangedEventHandler propertyChanged;
        private FontSize                        fontValue;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CompareControl(
            ITextCompareEngine          compareEngine)
        {
            engine = compareEngine;
        }
        public event TextComparePropertyChangedEventHandler    PropertyChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                // Lock-free add: combine the handler into a snapshot, then publish it only if the
                // field still holds that snapshot. If another thread changed the field meanwhile,
                // CompareExchange returns the newer value and the loop retries with it, so a
                // concurrent subscription is not lost.
                TextComparePropertyChangedEventHandler current, original, combined;
                current = propertyChanged;
                do
                {
                    original = current;
                    combined = (TextComparePropertyChangedEventHandler) System.Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, combined, original);
                }
                while (current != original);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                // Same retry loop as add, using Delegate.Remove. Removing a handler that was never
                // added leaves the list unchanged, so the exchange succeeds on the first pass.
                TextComparePropertyChangedEventHandler current, original, combined;
                current = propertyChanged;
                do
                {
                    original = current;
                    combined = (TextComparePropertyChangedEventHandler) System.Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, combined, original);
                }
                while (current != original);
            }
        }
        public TextCompareControlType           ActiveEditorType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Reports the GDI editor type whatever engine is in use.
                return TextCompareControlType.GdiEditor;
            }
        }
        public FontSize                         FontValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return fontValue;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                fontValue = value;
            }
        }
        public bool                             ReadOnly
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return readOnly;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                readOnly = value;
            }
        }
        public bool                             ShowDifferences
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return true;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
            }
        }
        public ITextCompareResults              Results
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                throw new NotSupportedException();
            }
        }
        public TextCompareControlProperties     Capabilities
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Reports that no optional properties are supported.
                return TextCompareControlProperties.None;
            }
        }
        public bool                             ShowLineNumbers
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                throw new NotSupportedException();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                throw new NotSupportedException();
            }
        }
        public bool                             WordWrap
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                throw new NotSupportedException();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                throw new NotSupportedException();
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Guid                 GetControlGuid()
        {
            return Guid.Empty;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void                 SetControlGuid(Guid controlGuid)
        {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void                 Create(System.Windows.Forms.IWin32Window owner)
        {
            // Reused for both file names. Each CoCreateGuid call overwrites it, so the two files
            // get different GUIDs.
            Guid                fileId = Guid.Empty;
            // Every engine works from files, so each text is written to a uniquely named temp
            // file.
            string              tempDirectory = ServiceManager.Shell.TemporaryDirectory;
            string              leftFile;
            string              rightFile;

            // A fresh GUID in "B" format (braces and hyphens) plus the .~text extension gives a
            // name of the form {guid}.~text that does not clash with other files in the shell's
            // temp directory.
            Devart.Common.UnsafeNativeMethods.CoCreateGuid(ref fileId);
            leftFile = System.IO.Path.Combine(tempDirectory, fileId.ToString("B") + ".~text");
            // StreamWriter creates or overwrites the file. The using block flushes and closes it
            // before the compare application is asked to open it.
            using (System.IO.StreamWriter leftWriter = new System.IO.StreamWriter(leftFile))
            {
                leftWriter.Write(leftText);
            }

            // Second GUID for the right-hand file. Both files are written before any engine check,
            // so they already exist when the final NotSupportedException is thrown.
            Devart.Common.UnsafeNativeMethods.CoCreateGuid(ref fileId);
            rightFile = System.IO.Path.Combine(tempDirectory, fileId.ToString("B") + ".~text");
            using (System.IO.StreamWriter rightWriter = new System.IO.StreamWriter(rightFile))
            {
                rightWriter.Write(rightText);
            }

            // The branches are tested in order, and each one returns when it finishes. The four
            // engine classes are separate sealed types, so at most one test matches.
            if (engine is Merge60Engines.Merge60Engine)
            {
                // Creates the COM application through its coclass and casts it to the options
                // interface. The session obtained from it drives the comparison.
                ComOptionsInterop.ICompareOptions application = new Araxis.Merge60.Application() as ComOptionsInterop.ICompareOptions;
                ComEngineInterop.ICompareEngineCom session = application.GetSession();
                // Titles go through RunAsync and file paths through Run. The session is closed
                // before whitespace and case options are set on the application, which is then
                // refreshed.
                session.RunAsync(leftTitle, rightTitle, null);
                session.Run(leftFile, rightFile, null);
                session.Close();
                application.SetIgnoreWhitespace(true);
                application.SetIgnoreCase(true);
                application.Refresh();
                // Releases the runtime-callable wrappers now instead of waiting for garbage
                // collection. The session goes first because it was obtained from the application.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(session);
                session = null;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(application);
                return;
            }
            if (engine is Merge65Engines.Merge65Engine)
            {
                App.Comparison.Dispatch.IComparisonDispatch application = new Araxis.Merge65.Application() as App.Comparison.Dispatch.IComparisonDispatch;
                // Options object from the application. It compares the files, then shows panels 0
                // and 1 with their titles and hides the status bar before it is closed.
                App.Comparison.Options.IComparisonOptions comparison = application.GetOptions();

                comparison.CompareFiles(leftFile, rightFile, null);
                // Panel index 0 is the left file and 1 the right, matching the order of the
                // arguments to CompareFiles.
                comparison.SetPanelName(0, leftTitle);
                comparison.SetPanelName(1, rightTitle);
                comparison.SetPanelVisible(0, true);
                comparison.SetPanelVisible(1, true);
                comparison.ShowStatusBar = false;
                comparison.Close();
                application.IgnoreWhitespace = true;
                application.IgnoreCase = true;
                application.Close();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(comparison);
                comparison = null;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(application);
                return;
            }
            if (engine is Merge70Engines.Merge70Engine)
            {
                ComSessionInterop.ICompareSession application = new Araxis.Merge70.Application() as ComSessionInterop.ICompareSession;
                // Same steps as the previous branch, through this engine's session interface. The
                // document type and status bar are set through method calls.
                App.Comparison.IComparisonSession comparison = application.GetOptions();

                comparison.CompareFiles(leftFile, rightFile, null);
                comparison.SetPanelName(0, leftTitle);
                comparison.SetPanelName(1, rightTitle);
                comparison.SetPanelVisible(0, true);
                comparison.SetPanelVisible(1, true);
                // Any exception from setting the document type is swallowed, so the status bar,
                // close and option steps still run. Type 0 is passed for both panels.
                try
                {
                    comparison.SetDocumentType(0, 0);
                    comparison.SetDocumentType(1, 0);
                }
                catch (Exception)
                {
                }
                comparison.SetShowStatusBar(false);
                comparison.Close();
                application.SetIgnoreWhitespace(true);
                application.SetIgnoreCase(true);
                application.Close();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(comparison);
                comparison = null;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(application);
                application = null;
                return;
            }
            if (engine is Merge70Application2Engines.Merge70Application2Engine)
            {
                // Identical to the branch above except that it creates the Application2 class and
                // does not guard SetDocumentType. An exception there propagates to the caller of
                // Create.
                ComSessionInterop.ICompareSession application = new Araxis.Merge70.Application2() as ComSessionInterop.ICompareSession;
                App.Comparison.IComparisonSession comparison = application.GetOptions();

                comparison.CompareFiles(leftFile, rightFile, null);
                comparison.SetPanelName(0, leftTitle);
                comparison.SetPanelName(1, rightTitle);
                comparison.SetPanelVisible(0, true);
                comparison.SetPanelVisible(1, true);
                comparison.SetDocumentType(0, 0);
                comparison.SetDocumentType(1, 0);
                comparison.SetShowStatusBar(false);
                comparison.Close();
                application.SetIgnoreWhitespace(true);
                application.SetIgnoreCase(true);
                application.Close();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(comparison);
                comparison = null;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(application);
                return;
            }
            // Reached only when the engine is none of the four known types. The temp files have
            // already been written by this point.
            throw new NotSupportedException();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void                 SetTexts(String left, String right, IOptionGroup options)
        {
            // Only stored here; the texts are written out and compared when Create runs.
            leftText = left;
            rightText = right;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void                 SetTitles(string left, string right)
        {
            // Example: SetTitles(null, "b") stores " " and "b".
            leftTitle = String.IsNullOrEmpty(left) ?
                " " : left;
            rightTitle = String.IsNullOrEmpty(right) ?
                " " : right;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void                 NavigateToResult(int resultOrdinal)
        {
            throw new NotSupportedException();
        }
        public float                CurrentResultIndex
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                throw new NotSupportedException();
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool                 HasResult(int index)
        {
            throw new NotSupportedException();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void                 SetLanguageService(Devart.Shell.LanguageService.ILanguageService languageService)
        {
            throw new NotSupportedException();
        }
        public bool                 ShowWhiteSpaces
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                throw new NotSupportedException();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                throw new NotSupportedException();
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void                OnPropertyChanged(TextCompareControlProperties properties)
        {
            // Raises PropertyChanged with the changed property flags when at least one handler is
            // subscribed.
            if (propertyChanged != null)
                propertyChanged(properties);
        }
    }

}
