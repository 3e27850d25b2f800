/*
 * Holds several small editor-support types that share no state. DefaultNameMap keeps, for each
 * BitSet key, one current owner name plus a list of default owner names, and matches names through
 * the resolved name converter. ErrorInfoController turns mouse movement over the text into a
 * view-model update, then shows a window with the error descriptions at that position. The
 * completion classes wrap member-list models as completion items. The rest cover snippet marker
 * navigation, shortcut scheme resources, button sizing, option page keys and a view-model event.
 */
using System;
using Ind8;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Common;
using Devart.SytaTor;
using System.Text;
using System.IO;
using DevExpress.XtraEditors;
using Devart.SytaTor.ZalbeLia;
#pragma warning disable 0219, 0414, 0693, 2002

namespace Ind8
{
    /// <summary>
    /// For each BitSet key, keeps one current owner and a list of default owners. SortedList orders
    /// keys with its default comparer, so BitSet keys must be comparable to one another.
    /// </summary>
    internal class DefaultNameMap : IDefaultNameMap, ICloneable
    {
        private readonly ISchemaObjectNameConverter nameConverter;

        /// <summary>
        /// Holds at most one name per key; setting a key again replaces the previous name.
        /// </summary>
        private readonly SortedList<BitSet, string> currentOwners;

        /// <summary>
        /// Stays null until the first Add, so every reader checks for null before using it.
        /// </summary>
        private SortedList<BitSet, List<string>> defaultOwners;

        public DefaultNameMap(IIocContainer container)
        {
            currentOwners = new SortedList<BitSet, string>(2);
            // Every name comparison in Add and IsDefaultOwner goes through this converter rather
            // than string equality.
            nameConverter = container.Resolve<ISchemaObjectNameConverter>(new object[0]);
        }

        /// <summary>
        /// Copy constructor used by Clone. The current-owner table gets a fresh copy. The
        /// default-owner table is a new SortedList, and each of its List&lt;string&gt; values is a
        /// copy of the source's, so Add on one map does not change the other.
        /// </summary>
        private DefaultNameMap(DefaultNameMap owner)
        {
            currentOwners = new SortedList<BitSet, string>(owner.currentOwners);
            // The source may never have had Add called, in which case the clone also keeps a null
            // default table.
            if (owner.defaultOwners != null)
            {
                defaultOwners = new SortedList<BitSet, List<string>>(owner.defaultOwners);
                // This loop reads the source table and writes to the new one, so the enumerator is
                // never invalidated by the writes.
                foreach (KeyValuePair<BitSet, List<string>> pair in owner.defaultOwners)
                    defaultOwners[pair.Key] = new List<string>(pair.Value);
            }
            if (owner.nameConverter != null)
                nameConverter = owner.nameConverter;
        }

        /// <summary>
        /// Creates the list for a new key on demand. A name that the converter judges equal to one
        /// already listed is dropped, so Add(t, "a") twice leaves one entry. Only the default list
        /// is checked, not the current owner.
        /// </summary>
        public void Add(BitSet type, string defaultName)
        {
            if (defaultOwners == null)
                defaultOwners = new SortedList<BitSet, List<string>>(2);
            List<string> stringList;
            if (!defaultOwners.TryGetValue(type, out stringList))
            {
                stringList = new List<string>();
                defaultOwners.Add(type, stringList);
            }
            else
            {
                if (stringList.Exists(n => nameConverter.Compare(n, defaultName, false) == 0))
                    return;
            }
            stringList.Add(defaultName);
        }

        /// <summary>
        /// Returns null rather than throwing when no current owner was set for the key.
        /// </summary>
        public string GetCurrentOwner(BitSet type)
        {
            string str;
            if (!currentOwners.TryGetValue(type, out str))
                return null;
            return str;
        }

        /// <summary>
        /// A lazy iterator in key order: it reads the live table when enumerated, so changing
        /// current owners during enumeration makes SortedList throw.
        /// </summary>
        public IEnumerable<KeyValuePair<BitSet, string>> GetCurrentOwners()
        {
            foreach (KeyValuePair<BitSet, string> currentOwner in currentOwners)
                yield return new KeyValuePair<BitSet, string>(currentOwner.Key, currentOwner.Value);
        }

        /// <summary>
        /// Yields the current owner first, then the defaults in insertion order. Nothing is
        /// deduplicated, so a name that is both current and default comes out twice.
        /// </summary>
        public IEnumerable<string> GetDefaultOwners(BitSet type)
        {
            string value;
            if (currentOwners.TryGetValue(type, out value))
                yield return value;

            List<string> strings;
            if (defaultOwners != null && defaultOwners.TryGetValue(type, out strings))
            {
                foreach (string s in strings)
                    yield return s;

            }
        }

        /// <summary>
        /// True when the name matches the current owner or any default owner for the key, with both
        /// tests using the converter's Compare.
        /// </summary>
        public bool IsDefaultOwner(BitSet type, string name)
        {
            string otherName;
            if (currentOwners.TryGetValue(type, out otherName) && nameConverter.Compare(name, otherName, false) == 0)
                return true;
            List<string> stringList = null;
            // When the table is null or the key is absent, stringList remains null and the method
            // returns false.
            defaultOwners?.TryGetValue(type, out stringList);
            return stringList != null && stringList.Exists(n => nameConverter.Compare(n, name, false) == 0);
        }

        /// <summary>
        /// A null or empty name is ignored and any earlier owner is kept, unlike the accessor
        /// overload below.
        /// </summary>
        public void SetCurrentOwner(BitSet type, string ownerName)
        {
            if (string.IsNullOrEmpty(ownerName))
                return;
            currentOwners[type] = ownerName;
        }

        /// <summary>
        /// Calls the accessor at once and stores whatever it returns, including null or empty.
        /// </summary>
        public void SetCurrentOwner(BitSet type, Func<string> ownerNameAccessor)
        {
            currentOwners[type] = ownerNameAccessor();
        }

        public object Clone()
        {
            return new DefaultNameMap(this);
        }
    }

    /// <summary>
    /// Each scheme class registers under its attribute name and returns the matching embedded XML
    /// resource as a stream.
    /// </summary>
    [ShortcutSchemeAddon("Default")]
    internal class DefaultShortcutScheme : IShortcutSchemeComponent
    {
        public Stream GetScheme()
        {
            // GetType().Assembly is the assembly of the runtime type, so the resource is looked up
            // there.
            return AssemblyUtils.FindResource(GetType().Assembly, "Default.xml");
        }
    }

    [ShortcutSchemeAddon("BDS")]
    internal class BdsShortcutScheme : IShortcutSchemeComponent
    {
        public Stream GetScheme()
        {
            return AssemblyUtils.FindResource(GetType().Assembly, "BDS.xml");
        }
    }

    [ShortcutSchemeAddon("MSSMS")]
    internal class SsmsShortcutScheme : IShortcutSchemeComponent
    {
        public Stream GetScheme()
        {
            return AssemblyUtils.FindResource(GetType().Assembly, "MSSMS.xml");
        }
    }

    [ShortcutSchemeAddon("OracleSqlDeveloper")]
    internal class OracleSqlDeveloperShortcutScheme : IShortcutSchemeComponent
    {
        public Stream GetScheme()
        {
            return AssemblyUtils.FindResource(GetType().Assembly, "OracleSqlDeveloper.xml");
        }
    }

    /// <summary>
    /// Error tooltip controller. MouseMove records the text position under the pointer and starts a
    /// view-model update. The resulting ViewModelUpdated event gathers the error text at that
    /// position and shows the window. MouseLeave hides it.
    /// </summary>
    internal sealed class ErrorInfoController : ControllerBase
    {
        /// <summary>
        /// Created once in the constructor and exposed to the base class through Window.
        /// </summary>
        private readonly dneh errorWindow;

        /// <summary>
        /// Compared with each new pointer location so that repeated MouseMove events at the same
        /// point do nothing.
        /// </summary>
        private System.Drawing.Point lastMouseLocation;

        /// <summary>
        /// The last text coordinate under the pointer, written by OnMouseMove and read later by
        /// OnViewModelUpdated.
        /// </summary>
        private System.Drawing.Point textPosition;

        /// <summary>
        /// Set through GetErrorText's out parameter. Later mouse moves are hit-tested against it
        /// and GetDisplayRect uses it.
        /// </summary>
        private TextSpan errorSpan;

        public ErrorInfoController(IIocContainer container, IZalbeLiaErrorsHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
            : base(container, host, environment, hostManager, layoutManager)
        {
            errorWindow = new dneh(host);
            // The as cast gives null when the option value is not a Font.
            var font = ((Devart.Shell.Common.OptionGroup.OptionGroup)Options).GetValue("Font") as System.Drawing.Font;
            errorWindow.Font = font;
            updateContextDelay = 200;
        }

        protected override ILayoutWindow Window
        {
            get
            {
                return errorWindow;
            }
        }

        public override ZalbeLiaFeature Feature
        {
            get
            {
                return ZalbeLiaFeature.ContextHelp;
            }
        }

        public override bool SupportPlainText
        {
            get
            {
                return true;
            }
        }

        protected override bool GetDelayFromOptions
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// MouseMove, MouseLeave and ViewModelUpdated return 300. Caret changes return 300 only
        /// while the window is visible and 0 otherwise. All other events go to the base class.
        /// </summary>
        protected override int InnerPreviewEvent(ZalbeLiaEventArgs e)
        {
            switch (e.EventId)
            {
                case "ViewModelUpdated":
                case "MouseLeave":
                case "MouseMove":
                    return 300;
                case "CaretPositionChanged":
                    if (errorWindow.Visible)
                    {
                        return 300;
                    }
                    return 0;
            }
            return base.InnerPreviewEvent(e);
        }

        public override bool ProcessEvent(ZalbeLiaEventArgs args)
        {
            switch (args.EventId)
            {
                case "ViewModelUpdated":
                    {
                        return OnViewModelUpdated();
                    }
                case "MouseMove":
                    {
                        // Relies on MouseMove events arriving as
                        // ZalbeLiaEventArgs<MouseEventArgs>; any other argument type makes the
                        // cast throw.
                        return OnMouseMove(((ZalbeLiaEventArgs<MouseEventArgs>)args).Data);
                    }
                case "MouseLeave":
                    {
                        return OnMouseLeave(args);
                    }
                default:
                    {
                        return base.ProcessEvent(args);
                    }
            }
        }

        /// <summary>
        /// Returns the rectangle of the span found by the latest GetErrorText call.
        /// </summary>
        protected override System.Drawing.Rectangle GetDisplayRect()
        {
            return errorSpan.ToRect();
        }

        /// <summary>
        /// Returns false whether or not the window was hidden.
        /// </summary>
        private bool OnMouseLeave(ZalbeLiaEventArgs a)
        {
            if (errorWindow.Visible)
                HideWindow();
            return false;
        }

        private bool OnMouseMove(MouseEventArgs a)
        {
            // Skipped while the base class suppresses the window, and skipped when the pointer has
            // not moved since the last event.
            if (!suppressWindowShown && lastMouseLocation != a.Location)
            {
                lastMouseLocation = a.Location;
                textPosition = host.ScreenToText(a.Location.X, a.Location.Y);
                // A negative Y means the point is off the text. A nonzero result from Contains
                // counts as outside the span, so the window closes once the pointer leaves the
                // error it describes.
                if (errorWindow.Visible && (textPosition.Y < 0 || errorSpan == null || errorSpan.Contains(textPosition) != 0))
                    HideWindow();
                // Starts an update only while the window is hidden, so moving within the current
                // span keeps the shown window.
                if (textPosition.Y >= 0 && !errorWindow.Visible)
                    StartUpdateViewModel(textPosition);
            }
            return false;
        }

        /// <summary>
        /// Does nothing unless the host is active. Any shown window is hidden first and the text is
        /// rebuilt for the last recorded position. The window opens again only when that text is
        /// not blank.
        /// </summary>
        private bool OnViewModelUpdated()
        {
            if (host.IsActive)
            {
                if (errorWindow.Visible)
                    HideWindow();
                var caption = GetErrorText(textPosition, out errorSpan);
                if (!string.IsNullOrWhiteSpace(caption))
                {
                    errorWindow.pneo(new Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo.QuickInfoViewModel
                    {
                        Caption = caption
                    });
                    ShowWindow();
                }
            }
            return false;
        }

        /// <summary>
        /// Joins error descriptions with line breaks, keeping only errors whose marker text is not
        /// empty. For errors A, B and C where B has empty marker text, A is appended, B is skipped,
        /// and C gets a line break first, giving "A", newline, "C".
        /// </summary>
        private string GetErrorText(System.Drawing.Point a, out TextSpan c)
        {
            // Assigned first so the out parameter is set before the host call fills it.
            c = null;
            var stringBuilder = new StringBuilder();
            // The constructor receives an IZalbeLiaErrorsHost, which this cast relies on.
            var zalbeLiaErrorsHost = (IZalbeLiaErrorsHost)host;
            var errors = zalbeLiaErrorsHost.GetErrors(a, out c);
            if (errors != null)
            {
                foreach (var error in errors)
                {
                    // A line break goes in before each later error that is shown.
                    if (stringBuilder.Length > 0 && !string.IsNullOrEmpty(zalbeLiaErrorsHost.GetErrorMarkerText(error)))
                        stringBuilder.AppendLine();
                    if (!string.IsNullOrEmpty(zalbeLiaErrorsHost.GetErrorMarkerText(error)))
                        stringBuilder.Append(error.Description);
                }
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Immutable completion entry. The first constructor makes the text its only filter part and
    /// stores an insert text. The second constructor leaves the insert text null.
    /// </summary>
    internal class CompletionItem : IFilterableItem, ICompletionItem
    {
        private readonly HnnN kind;

        private readonly string[] filterParts;

        private readonly int imageIndex;

        private readonly int overlayIndex;

        private readonly string text;

        private readonly string insertText;

        public CompletionItem(string text, string insertText, HnnN kind, int imageIndex, int overlayIndex)
            : this(text, new string[1] { text }, kind, imageIndex, overlayIndex)
        {
            this.insertText = insertText;
        }

        /// <summary>
        /// Fixed at true with no setter, so every item can be picked as best match.
        /// </summary>
        private readonly bool canSelectAsBestMatch = true;

        public CompletionItem(string text, string[] filterParts, HnnN kind, int imageIndex, int overlayIndex)
        {
            this.text = text;
            this.kind = kind;
            this.filterParts = filterParts;
            this.imageIndex = imageIndex;
            this.overlayIndex = overlayIndex;
        }

        public HnnN GetKind()
        {
            return kind;
        }

        public bool CanSelectAsBestMatch
        {
            get
            {
                return canSelectAsBestMatch;
            }
        }

        public string[] FilterParts
        {
            get
            {
                return filterParts;
            }
        }

        public int ImageIndex
        {
            get
            {
                return imageIndex;
            }
        }

        /// <summary>
        /// False here; the declaration and join-suggestion subclasses override it to return true.
        /// </summary>
        public virtual bool IsCodeItem
        {
            get
            {
                return false;
            }
        }

        public int OverlayIndex
        {
            get
            {
                return overlayIndex;
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
        }

        /// <summary>
        /// Null for items built with the filter-parts constructor, which includes declarations and
        /// join suggestions.
        /// </summary>
        public string GetInsertText()
        {
            return insertText;
        }
    }

    /// <summary>
    /// Builds one list in a fixed order: join suggestions, then declarations, then keywords. A null
    /// model gives an empty list.
    /// </summary>
    internal static class CompletionItemConverter
    {
        public static List<ICompletionItem> ToCompletionItems(Devart.SytaTor.ZalbeLia.Core.Features.MemberList.MemberListViewModel a)
        {
            var list = new List<ICompletionItem>();
            if (a == null)
                return list;
            list.AddRange(a.JoinSuggestions.Select(n => new JoinSuggestionCompletionItem(n.Text, n.FilterParts, n.TextColors, n.ImageIndex)));
            list.AddRange(FromDeclarations(a.Declarations));
            list.AddRange(FromKeywords(a.Keywords));
            return list;
        }

        public static CompletionItem FromKeyword(Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.KeywordModel n)
        {
            // The insert text is PhraseModel.Start for phrases and null for other keywords. The
            // overlay index is always -1.
            return new CompletionItem(n.Text, (n as Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.PhraseModel)
                ?.Start, GetKeywordKind(n), GetKeywordImageIndex(n), -1);
        }

        public static DeclarationCompletionItem FromDeclaration(Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.DeclarationModel n)
        {
            return new DeclarationCompletionItem(n);
        }

        public static IList<CompletionItem> FromKeywords(
          IEnumerable<Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.KeywordModel> keywords)
        {
            return keywords.Select(FromKeyword).ToList();
        }

        public static IList<DeclarationCompletionItem> FromDeclarations(
          IEnumerable<Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.DeclarationModel> declarations)
        {
            return declarations.Select(FromDeclaration).ToList();
        }

        /// <summary>
        /// The phrase test runs before the string-literal flag, so a phrase is always Phrase
        /// whatever that flag says.
        /// </summary>
        private static HnnN GetKeywordKind(
          Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.KeywordModel keyword)
        {
            if (keyword is Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.PhraseModel)
                return HnnN.Phrase;
            return !keyword.IsStringLiteral ? HnnN.Word : HnnN.StringLiteral;
        }

        private static int GetKeywordImageIndex(Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.KeywordModel keyword)
        {
            // String literals get image index -1. Every other keyword, phrases included, gets the
            // fixed index 1217.
            return !keyword.IsStringLiteral ? 1217 : -1;
        }
    }

    /// <summary>
    /// Copies the declaration's values at construction, so later changes to the model do not reach
    /// the item. Only the system-column flag can be changed afterwards.
    /// </summary>
    internal class DeclarationCompletionItem : CompletionItem
    {
        private bool isSystemColumn;

        private readonly string parentName;

        private readonly string typeString;

        private readonly BitSet type;

        private readonly bool isTableSource;

        private readonly bool isTableSourceMember;

        private readonly Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.DeclarationPath path;

        private readonly bool notFormat;

        public DeclarationCompletionItem(Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.DeclarationModel declaration)
            : base(declaration.DisplayText, (string)null, HnnN.DeclarationModel, declaration.ImageIndex, declaration.OverlayIndex)
        {
            path = declaration.Path;
            type = declaration.Type;
            isTableSource = declaration.IsTableSource;
            isTableSourceMember = declaration.IsTableSourceMember;
            parentName = declaration.ParentName;
            typeString = declaration.TypeString;
            SetIsSystemColumn(declaration.IsSystemColumn);
            notFormat = declaration.NotFormat;
        }

        public override bool IsCodeItem
        {
            get
            {
                return true;
            }
        }

        public bool GetIsSystemColumn()
        {
            return isSystemColumn;
        }

        public void SetIsSystemColumn(bool a)
        {
            isSystemColumn = a;
        }

        public string GetParentName()
        {
            return parentName;
        }

        public string GetTypeString()
        {
            return typeString;
        }

        public BitSet GetDeclarationType()
        {
            return type;
        }

        public bool GetIsTableSource()
        {
            return isTableSource;
        }

        public bool GetIsTableSourceMember()
        {
            return isTableSourceMember;
        }

        public Devart.SytaTor.ZalbeLia.Core.Features.Common.Models.DeclarationPath GetPath()
        {
            return path;
        }

        public bool GetNotFormat()
        {
            return notFormat;
        }
    }

    /// <summary>
    /// Uses kind Label and overlay -1. Dncj returns the stored color list itself, not a copy.
    /// </summary>
    internal class JoinSuggestionCompletionItem : CompletionItem, rnhY
    {
        private readonly List<Devart.SytaTor.ZalbeLia.Core.Features.MemberList.TextColor> textColors;

        public JoinSuggestionCompletionItem(string displayText, string[] filterParts, List<Devart.SytaTor.ZalbeLia.Core.Features.MemberList.TextColor> textColors, int imageIndex)
            : base(displayText, filterParts, HnnN.Label, imageIndex, -1)
        {
            this.textColors = textColors;
        }

        public override bool IsCodeItem
        {
            get
            {
                return true;
            }
        }

        public List<Devart.SytaTor.ZalbeLia.Core.Features.MemberList.TextColor> Dncj()
        {
            return textColors;
        }
    }

    /// <summary>
    /// Tracks navigation through a snippet's markers. The marker list is fetched again from the
    /// highlighter on every call, and only an index into it is kept.
    /// </summary>
    internal class SnippetSession
    {
        public System.Drawing.Point Position;

        public List<SnippetMacros> Macros;

        public TextSpan Span;

        /// <summary>
        /// A plain public field; the navigation methods here never update it.
        /// </summary>
        public Ynan CurrentMarker;

        private readonly Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets.CodeSnippet snippet;

        private readonly ITextHighlighter textHighlighter;

        /// <summary>
        /// -1 means no marker is current yet.
        /// </summary>
        private int currentMarkerIndex = -1;

        public SnippetSession(Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets.CodeSnippet snippet, ITextHighlighter textHighlighter)
        {
            this.snippet = snippet;
            this.textHighlighter = textHighlighter;
        }

        public Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets.CodeSnippet Snippet
        {
            get
            {
                return snippet;
            }
        }

        public ITextHighlighter GetTextHighlighter()
        {
            return textHighlighter;
        }

        public IList<IHighlightTextMarker> GetNavigableMarkers()
        {
            // A null result from the highlighter becomes an empty list, so callers can always use
            // Count.
            return GetTextHighlighter().GetMarkers("NavigableSnippetMarker") ?? new List<IHighlightTextMarker>(0);
        }

        public Ynan GetCurrentMarker()
        {
            IList<IHighlightTextMarker> markers = GetNavigableMarkers();
            // Range-checked on each call because the fetched list can change size between calls.
            // Null is also returned when the element is not a Ynan.
            if (currentMarkerIndex < 0 || currentMarkerIndex > markers.Count - 1)
                return null;
            return markers[currentMarkerIndex] as Ynan;
        }

        /// <summary>
        /// Wraps to the start: with 3 markers, index 2 becomes 3 and resets to 0, and -1 becomes 0.
        /// With no markers the index is 0 and GetCurrentMarker returns null.
        /// </summary>
        public void MoveToNextMarker()
        {
            if (++currentMarkerIndex >= GetNavigableMarkers().Count)
                currentMarkerIndex = 0;
        }

        /// <summary>
        /// Wraps to the end: index 0 or -1 becomes Count - 1, which is 2 for three markers. With no
        /// markers it becomes -1.
        /// </summary>
        public void MoveToPreviousMarker()
        {
            if (--currentMarkerIndex < 0)
                currentMarkerIndex = GetNavigableMarkers().Count - 1;
        }
    }

    /// <summary>
    /// Fits the button to its text plus padding, never shrinking below its current Size. For text
    /// measuring 50x13 on a 75x23 button, 58x22 grows back to 75x23. The size argument is ignored.
    /// </summary>
    internal class AutoSizeSimpleButton : SimpleButton
    {
        public override System.Drawing.Size GetPreferredSize(System.Drawing.Size size)
        {
            var size1 = TextRenderer.MeasureText(Text, Font);
            size1.Width += 8;
            size1.Height += 9;
            if (Size.Width > size1.Width)
                size1.Width = Size.Width;
            if (Size.Height > size1.Height)
                size1.Height = Size.Height;
            return size1;
        }
    }

    /// <summary>
    /// The private constructor stops instances from being created; the fields serve only as option
    /// page keys.
    /// </summary>
    internal sealed class OptionPageNames
    {
        private OptionPageNames()
        {
        }

        public static readonly string General = "Devart.SytaTor.Options.TextEditor.ZalbeLia.General";

        public static readonly string Advanced = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Advanced";

        public static readonly string ListMembers = "Devart.SytaTor.Options.TextEditor.ZalbeLia.ListMembers";

        public static readonly string Alias = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Alias";

        public static readonly string Caption = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Caption";

        public static readonly string QueryResultGrid = "Devart.SytaTor.Options.TextEditor.ZalbeLia.QueryResultGrid";

        public static readonly string TabsColor = "Devart.SytaTor.Options.TextEditor.ZalbeLia.TabsColor";

        public static readonly string Notifications = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Notifications";
    }

    /// <summary>
    /// Raised with the event id "ViewModelUpdated", the id ErrorInfoController handles.
    /// </summary>
    internal sealed class ViewModelUpdatedEventArgs : ZalbeLiaEventArgs
    {
        private readonly List<object> models;

        public ViewModelUpdatedEventArgs(List<object> models)
            : base("ViewModelUpdated")
        {
            this.models = models;
        }

        /// <summary>
        /// Returns the first model of the requested type, or the default value (null for reference
        /// types) when there is none.
        /// </summary>
        public TModel GetModel<TModel>()
        {
            return models.OfType<TModel>().FirstOrDefault();
        }
    }
}
