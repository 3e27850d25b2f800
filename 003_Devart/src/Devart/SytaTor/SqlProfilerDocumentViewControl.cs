using System;
using System.Data;
using System.Windows.Forms;
using Devart.Common;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Resources;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.Utils;
using Devart.Ole.UndoManager;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor
{
    /// <summary>
    /// Represents the SQL profiler's document view control 
    /// </summary>
    public class SqlProfilerDocumentViewControl : ToolWindowControl, IDocumentViewControl, IQueryProfilerControl, IClipboardUser
    {
        /// <summary>
        /// Held only by the constructor parameter's namesake; the control itself never reads this
        /// field, since the profiler view is resolved straight from the argument.
        /// </summary>
        private IIocContainer container;

        /// <summary>
        /// Kept as a SqlDocument because the same object is handed to the profiler view as its
        /// profilable source and is returned by both Document and Profilable.
        /// </summary>
        private SqlDocument currentDocument;
        /// <summary>
        /// Every display option, clipboard action and save or load call is forwarded to this inner
        /// view, so it must be resolved before any of them are used.
        /// </summary>
        private IQueryProfilerControl profilerControl;
        private string optionGroupId;
        /// <summary>
        /// Set by changes raised from the profiler view, cleared after a load or a save of this
        /// document.
        /// </summary>
        private bool modified;

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlProfilerDocumentViewControl"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SqlProfilerDocumentViewControl(IIocContainer container)
        {
            // Must run first: the shortcut context, options and event handlers all reach through
            // the profiler view this creates.
            InitializeProfilerControl(container);

            HelpKeyword = DbHelpKeywords.SqlProfiler;

            // Document saved events arrive for any document, not only this one; the handler only
            // clears the modified flag for this one.
            ServiceManager.Documents.DocumentSaved += OnDocumentSaved;
            // The handler filters by option group id, so changes to other groups do not touch this
            // view.
            ServiceManager.Options.OptionsChanged += new EventHandler<OptionsChangedEventArgs>(OnServiceManager_OptionsChanged);
        }

        /// <summary>
        /// Gets or sets the option group id.
        /// </summary>
        /// <value>The option group id.</value>
        public string OptionGroupId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return optionGroupId; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Setting a null or empty group id keeps the current option values rather than
                // reading defaults.
                optionGroupId = value;

                // Options are only read once a group exists; option lookups need a group id.
                if (!string.IsNullOrEmpty(optionGroupId))
                    UpdateOptions();
            }
        }

        /// <summary>
        /// Shortcuts are resolved in the inner view's context so its own key bindings apply inside
        /// this tab.
        /// </summary>
        public override string ShortcutContext
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return ((ICommandTarget)profilerControl).ShortcutContext; }
        }

        /// <summary>The commands the view has no handler for (Print, Delete, Rename, Select All) go to the profiler view inside it, which registers them.</summary>
        protected override ICommandTarget ActiveCommandTarget
        {
            get { return (ICommandTarget)profilerControl; }
        }

        public override string UIContext
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return "Sql"; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // The profiler view's InfoPanelClosed handler is not removed here; the view is a child
            // control and is disposed along with this one.
            if (disposing)
            {
                // Uses a new delegate instance; removal still works because delegate equality
                // compares target and method.
                profilerControl.Changed -= new EventHandler(OnProfilerControl_Changed);
                ServiceManager.Documents.DocumentSaved -= OnDocumentSaved;
                ServiceManager.Options.OptionsChanged -= OnServiceManager_OptionsChanged;
            }
            base.Dispose(disposing);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeProfilerControl(IIocContainer container)
        {
            // The container must supply an object that is both an IQueryProfilerControl and a
            // Control; the cast below throws otherwise.
            profilerControl = container.Resolve<IQueryProfilerControl>();

            Control c = (Control)profilerControl;

            // Layout is suspended while docking and adding the view so it is laid out once, and
            // resumed even if adding fails.
            SuspendLayout();
            try
            {
                c.Dock = DockStyle.Fill;
                Controls.Add(c);
            }
            finally
            {
                ResumeLayout();
            }

            // Subscribed after the view is in place so its change notifications mark this tab as
            // modified.
            profilerControl.Changed += new EventHandler(OnProfilerControl_Changed);
            profilerControl.InfoPanelClosed += OnProfilerControl_InfoPanelClosed;
        }

        /// <summary>
        /// Gets or sets the document.
        /// </summary>
        /// <value>The document.</value>
        public IDocument Document
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return currentDocument; }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Throws InvalidCastException for any document that is not a SqlDocument; null is
                // accepted and clears the profilable source.
                currentDocument = (SqlDocument)value;
                profilerControl.Profilable = currentDocument;
            }
        }

        /// <summary>The view of the document whose control this is, or null.</summary>
        public IDocumentView DocumentView
        {
            get
            {
                IDocumentViewProvider provider = currentDocument as IDocumentViewProvider;
                if (provider != null && provider.Views != null)
                    foreach (IDocumentView view in provider.Views)
                        if (view != null && view.Control == this)
                            return view;
                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [has data to serialize].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [has data to serialize]; otherwise, <c>false</c>.
        /// </value>
        public bool HasDataToSerialize
        {
            // Always reports data, so the host serializes the tab even when the profiler is empty.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return true; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control has been modified.
        /// </summary>
        /// <value><c>true</c> if the control is modified; otherwise, <c>false</c>.</value>
        public bool Modified
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return modified; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                modified = value;
            }
        }

        /// <summary>
        /// Occurs when an element is changed (added/deleted).
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Occurs when the info panel is closed.
        /// </summary>
        public event EventHandler InfoPanelClosed;

        ///<summary>
        ///Loads the Profiler's contents from an <see cref="T:System.Xml.XmlReader" />.
        ///</summary>
        ///<param name="reader">The <see cref="T:System.Xml.XmlReader" /> used to load the visualizer's contents.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadFromXml(System.Xml.XmlReader reader)
        {
            profilerControl.LoadFromXml(reader);
            // A freshly loaded profile counts as unchanged, so no save prompt appears right after
            // opening.
            Modified = false;
        }

        ///<summary>
        ///Saves the Profiler's contents to an <see cref="T:System.Xml.XmlWriter" />.
        ///</summary>
        ///<param name="writer">The <see cref="T:System.Xml.XmlWriter" /> used to save the profiler's contents.</param>
        ///<param name="saveCopy">Specifies the opertion which call this method. If <c>false</c>, 
        ///a file is saved via the "Save" operation; if true - via the "Save copy as" operation.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SaveToXml(System.Xml.XmlWriter writer, bool saveCopy = false)
        {
            profilerControl.SaveToXml(writer, saveCopy);
        }

        /// <summary>
        /// クエリテキスト出力を許可するかどうか
        /// </summary>
        public bool AllowPrintQueryText
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return profilerControl.AllowPrintQueryText; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { profilerControl.AllowPrintQueryText = value; }
        }

        /// <summary>
        /// ボーダー線の表示状態
        /// </summary>
        public bool IsBorderVisible
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return profilerControl.IsBorderVisible; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { profilerControl.IsBorderVisible = value; }
        }

        /// <summary>
        /// ヒントパネルの表示状態
        /// </summary>
        public bool IsInfoPanelVisible
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return profilerControl.IsInfoPanelVisible; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { profilerControl.IsInfoPanelVisible = value; }
        }

        /// <summary>
        /// クエリテキストの表示状態
        /// </summary>
        public bool IsQueryTextVisible
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return profilerControl.IsQueryTextVisible; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { profilerControl.IsQueryTextVisible = value; }
        }

        /// <summary>
        /// プロファイラの履歴の最大容量
        /// </summary>
        public int MaxHistoryCapacity
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return profilerControl.MaxHistoryCapacity; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { profilerControl.MaxHistoryCapacity = value; }
        }

        /// <summary>
        /// プロファイル対象のドキュメント
        /// </summary>
        public IQueryProfilable Profilable
        {
            // Returns the document rather than the inner view's value; the setter ignores
            // assignments because the source is fixed by Document.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return currentDocument; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { }
        }

        /// <summary>
        /// 読み取り専用かどうかを示す
        /// </summary>
        public bool ReadOnly
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return profilerControl.ReadOnly; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { profilerControl.ReadOnly = value; }
        }

        /// <summary>
        /// 拡張プロパティ表示を使用するかどうかを示す
        /// </summary>
        public bool UseExtendedPropertiesView
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return profilerControl.UseExtendedPropertiesView; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { profilerControl.UseExtendedPropertiesView = value; }
        }

        /// <summary>
        /// エレメントをプロファイラに追加します
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddItem(IQueryProfilerElement profilerElement)
        {
            profilerControl.AddItem(profilerElement);
        }

        ///<summary>
        ///プロファイラの描画更新を一時的にストップさせます
        ///</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void BeginUpdate()
        {
            profilerControl.BeginUpdate();
        }

        ///<summary>
        ///プロファイラの描画更新を再開します
        ///</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void EndUpdate()
        {
            profilerControl.EndUpdate();
        }

        ///<summary>
        ///プランの実行進捗を返す
        ///</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double? GetProgressOfPlanExecution()
        {
            return profilerControl.GetProgressOfPlanExecution();
        }

        /// <summary>
        /// 要素を表示する
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="elementType">要素タイプ</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowItem(IQueryProfilerElement element, ProfilerElementType elementType)
        {
            profilerControl.ShowItem(element, elementType);
        }

        /// <summary>
        /// Gets a value indicating whether this instance can copy.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance can copy; otherwise, <c>false</c>.
        /// </value>
        public bool CanCopy
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return ((IClipboardUser)profilerControl).CanCopy; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can cut.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance can cut; otherwise, <c>false</c>.
        /// </value>
        public bool CanCut
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return ((IClipboardUser)profilerControl).CanCut; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can paste.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance can paste; otherwise, <c>false</c>.
        /// </value>
        public bool CanPaste
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return ((IClipboardUser)profilerControl).CanPaste; }
        }

        /// <summary>
        /// Copies this instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Copy()
        {
            ((IClipboardUser)profilerControl).Copy();
        }

        /// <summary>
        /// Cuts this instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Cut()
        {
            ((IClipboardUser)profilerControl).Cut();
        }

        /// <summary>
        /// Pastes this instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Paste()
        {
            ((IClipboardUser)profilerControl).Paste();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateOptions()
        {
            // Each option is unboxed with a direct cast, so a stored value of another type or a
            // null throws InvalidCastException or NullReferenceException.
            AllowPrintQueryText = (bool)ServiceManager.Options.GetValue(
                optionGroupId, "ProfilerPrintSqlQuery");
            IsInfoPanelVisible = (bool)ServiceManager.Options.GetValue(
                optionGroupId, "ProfilerShowHint");
            // The history limit is taken as stored, with no range check before the profiler view
            // receives it.
            MaxHistoryCapacity = (int)ServiceManager.Options.GetValue(
                optionGroupId, "MaxProfilerHistorySize");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnDocumentSaved(IDocument document, string filePath)
        {
            if (document != Document)
                return;
            // Changed is raised after clearing the flag so listeners see the saved state when they
            // refresh the tab caption.
            Modified = false;
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnServiceManager_OptionsChanged(object sender, OptionsChangedEventArgs e)
        {
            // Ordinal string comparison; a null group id only matches a change event that also
            // carries null.
            if (e.OptionGroupId == optionGroupId)
                UpdateOptions();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnProfilerControl_Changed(object sender, EventArgs e)
        {
            // Any change in the profiler view, such as an added or removed element, marks the tab
            // unsaved and is forwarded to this tab's listeners.
            Modified = true;
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnProfilerControl_InfoPanelClosed(object sender, EventArgs e)
        {
            // Closing the hint panel is stored as a user option; the resulting options change
            // event then runs UpdateOptions for this group, which keeps the panel hidden in every
            // view that shares the group.
            ServiceManager.Options.SetValue(optionGroupId, "ProfilerShowHint", false);
        }
    }
}
