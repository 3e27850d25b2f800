/*
 * A document view that hosts a query profiler control resolved from the IoC container, docks it to
 * fill the view, and forwards profiler, update and clipboard calls to it through interface casts.
 * The Modified flag is set when the profiler raises Changed. It is cleared when XML is loaded or
 * when the shell reports that this view's document was saved, and Changed is raised for the
 * profiler change and for the save. Three profiler settings are read from the option group when
 * OptionGroupId is set to a non-empty value and whenever that group's options change. Closing the
 * info panel writes false to the group's show-hint option.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor
{
    public class SqlProfilerDocumentViewControl: ToolWindowControl, IDocumentViewControl, IQueryProfilerDocumentView, IClipboardUser
    {
        #region Fields

        private IIocContainer iocContainer;
        private SqlDocument sqlDocument;
        private IQueryProfilerControl profilerControl;
        private string optionGroupId;
        private bool modified;
        private EventHandler changed;
        private EventHandler infoPanelClosed;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// The handlers on the shell-wide document and option services stay attached until
        /// Dispose(true) removes them.
        /// </summary>
        public SqlProfilerDocumentViewControl(IIocContainer container)
        {
            this.InitializeControls(container);
            HelpKeyword = DbHelpKeywords.SqlProfiler;
            ServiceManager.Documents.DocumentSaved += OnDocumentSaved;
            ServiceManager.Options.OptionsChanged += OnOptionsChanged;
        }

        #endregion Constructor

        #region Public properties


        /// <summary>
        /// A null or empty value is stored without reading options. A non-empty value applies the
        /// group's settings at once.
        /// </summary>
        public string OptionGroupId
        {
            get { return optionGroupId; }
            set
            {
                optionGroupId = value;
                if (String.IsNullOrEmpty(optionGroupId))
                    return;
                UpdateFromOptions();
            }
        }


        #endregion

        #region ICommandTarget members

        /// <summary>
        /// The resolved profiler control must implement ICommandTarget, or this cast throws
        /// InvalidCastException.
        /// </summary>
        public override string ShortcutContext
        {
            get { return ((ICommandTarget) profilerControl).ShortcutContext; }
        }
        #endregion ICommandTarget members

        #region ISqlDocumentView members

        public override string UIContext
        {
            get { return "Sql"; }
        }

        public bool UseExtendedPropertiesView
        {
            get
            {
                return profilerControl.UseExtendedPropertiesView;
            }
            set
            {
                profilerControl.UseExtendedPropertiesView = value;
            }
        }

        #endregion ISqlDocumentView members

        #region Overrides

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                profilerControl.Changed -= OnModified;
                ServiceManager.Documents.DocumentSaved -= OnDocumentSaved;
                ServiceManager.Options.OptionsChanged -= OnOptionsChanged;
            }
            base.Dispose(disposing);
        }

        #endregion Overrides

        #region Private methods

        /// <summary>
        /// ResumeLayout sits in finally, so layout resumes even if Resolve or the cast throws. The
        /// event handlers are attached only after the control has been added. The resolved
        /// implementation must be a Control.
        /// </summary>
        private void InitializeControls(IIocContainer container)
        {
            SuspendLayout();
            try
            {
                Name = "SqlProfilerDocumentViewControl";
                profilerControl = container.Resolve<IQueryProfilerControl>();
                var view = (Control) profilerControl;
                view.Dock = DockStyle.Fill;
                Controls.Add(view);
            }
            finally
            {
                ResumeLayout();
            }
            profilerControl.Changed += OnModified;
            profilerControl.InfoPanelClosed += OnInfoPanelClosed;
        }

        #endregion Private methods

        #region IDocumentViewControl members

        /// <summary>
        /// The value must be a SqlDocument that also implements IQueryProfilable, or a cast throws.
        /// </summary>
        public IDocument Document
        {
            get { return sqlDocument; }
            set
            {
                sqlDocument = (SqlDocument) value;
                profilerControl.Profilable = (IQueryProfilable) sqlDocument;
            }
        }

        public bool HasDataToSerialize
        {
            get { return true; }
        }

        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }

        public event EventHandler Changed
        {
            add { changed += value; }
            remove { changed -= value; }
        }

        #endregion IDocumentViewControl members

        /// <summary>
        /// Modified is reset after loading, so any Changed the profiler raises while loading does
        /// not leave the view marked as modified. The view's own Changed event is not raised here.
        /// </summary>
        public void LoadFromXml(XmlReader reader)
        {
            profilerControl.LoadFromXml(reader);
            Modified = false;
        }

        public void SaveToXml(XmlWriter writer, bool saveCopy = false)
        {
            profilerControl.SaveToXml(writer, saveCopy);
        }

        public void BeginUpdate()
        {
            ((IQueryProfilerDocumentView) profilerControl).BeginUpdate();
        }

        public void EndUpdate()
        {
            ((IQueryProfilerDocumentView) profilerControl).EndUpdate();
        }

        public double? GetProgressOfPlanExecution()
        {
            return ((IQueryProfilerDocumentView) profilerControl).GetProgressOfPlanExecution();
        }

        public void ShowItem(IQueryProfilerElement element, ProfilerElementType elementType)
        {
            ((IQueryProfilerDocumentView) profilerControl).ShowItem(element, elementType);
        }

        public void AddItem(IQueryProfilerElement profilerElement)
        {
            ((IQueryProfilerDocumentView) profilerControl).AddItem(profilerElement);
        }

        public event EventHandler InfoPanelClosed
        {
            add { infoPanelClosed += value; }
            remove { infoPanelClosed -= value; }
        }

        /// <summary>
        /// Every saved document in the shell is reported, so reference equality limits the handling
        /// to this view's document.
        /// </summary>
        private void OnDocumentSaved(IDocument document)
        {
            if (!ReferenceEquals(document, sqlDocument))
                return;
            Modified = false;
            if (changed != null) changed(this, EventArgs.Empty);
        }

        private void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
        {
            if (e.OptionGroupId == optionGroupId)
                UpdateFromOptions();
        }

        /// <summary>
        /// Each cast unboxes, so every option must hold exactly a bool or an int. A missing value
        /// makes the unboxing throw.
        /// </summary>
        private void UpdateFromOptions()
        {
            profilerControl.AllowPrintQueryText = (bool)ServiceManager.Options.GetValue(optionGroupId, "ProfilerPrintSqlQuery");
            profilerControl.IsInfoPanelVisible = (bool)ServiceManager.Options.GetValue(optionGroupId, "ProfilerShowHint");
            profilerControl.MaxHistoryCapacity = (int) ServiceManager.Options.GetValue(optionGroupId, "MaxProfilerHistorySize");
        }

        private void OnModified(object sender, EventArgs e)
        {
            Modified = true;
            if (changed != null) changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Persists the closed panel in the option group. UpdateFromOptions reads this value back
        /// as IsInfoPanelVisible.
        /// </summary>
        private void OnInfoPanelClosed(object sender, EventArgs e)
        {
            ServiceManager.Options.SetValue(optionGroupId, "ProfilerShowHint", false);
        }

        /// <summary>
        /// Each clipboard member forwards to the profiler control, which must implement
        /// IClipboardUser.
        /// </summary>
        public bool CanCopy
        {
            get { return ((IClipboardUser) profilerControl).CanCopy; }
        }

        public bool CanCut
        {
            get { return ((IClipboardUser) profilerControl).CanCut; }
        }

        public bool CanPaste
        {
            get { return ((IClipboardUser) profilerControl).CanPaste; }
        }

        public void Copy()
        {
            ((IClipboardUser)profilerControl).Copy();
        }

        public void Cut()
        {
            ((IClipboardUser) profilerControl).Cut();
        }

        public void Paste()
        {
            ((IClipboardUser) profilerControl).Paste();
        }
    }
}
