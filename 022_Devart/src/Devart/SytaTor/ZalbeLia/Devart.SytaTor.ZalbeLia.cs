using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
namespace Devart.SytaTor.ZalbeLia
{
	using Devart.SytaTor;
	using Devart.SytaTor.DeclarationRepository;
	using Devart.Shell;
	using Devart.Shell.Common;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Tree to represent types and table sources for the particular data server
	/// </summary>
	public abstract class ServerTypesTree: IServerTypesTree
	{
		#region Fields

		private TypesTreeNode root;

		private TypesTreeNode database;

		private IList<TypesTreeNode> dataTypes;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public ServerTypesTree()
		{
			// The constructor calls the abstract InitializeRoot and GetDataTypes before any
			// derived constructor body has run, so overrides must not depend on fields that a
			// derived constructor assigns. Root is set first because FindNode walks down from
			// Root.
			this.Root = this.InitializeRoot();
			this.Database = this.FindNode(DbObjectType.Database);
			this.DataTypes = this.GetDataTypes();
		}

		#endregion

		#region Properties


		/// <summary>
		/// Gets the tree root node
		/// </summary>
		public TypesTreeNode Root
		{
			get
			{
				return this.root;
			}

			private set
			{
				this.root = value;
			}
		}

		/// <summary>
		/// Database object node
		/// </summary>
		public TypesTreeNode Database
		{
			get
			{
				return this.database;
			}

			private set
			{
				this.database = value;
			}
		}

		/// <summary>
		/// Gets the list of all supported data types
		/// </summary>
		public IList<TypesTreeNode> DataTypes
		{
			get
			{
				return this.dataTypes;
			}

			private set
			{
				this.dataTypes = value;
			}
		}

		/// <summary>
		/// Bitset of declaration types that are allowed as a table sources
		/// </summary>
		public virtual BitSet TableSourceTypes
		{
			get
			{
				return tableSourceTypes;
			}
		}

		/// <summary>
		/// Static and shared by every instance, so it is built once for all servers unless
		/// TableSourceTypes is overridden.
		/// </summary>
		private static readonly BitSet tableSourceTypes = DeclarationType.Table | DeclarationType.View |
			DeclarationType.MaterializedView | DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Synonym |
			DeclarationType.TableValuedFunction | DeclarationType.MappedTableValuedFunction | DeclarationType.BuiltInTableFunction |
			DeclarationType.CteTable | DeclarationType.DmlAlias;
		#endregion

		#region Methods

		/// <summary>
		/// Determines whether the particular declaration can have a children or used as a table source
		/// </summary>
		/// <param name="declaration">Declaration to check</param>
		/// <returns>true the declaration is a table source</returns>
		public bool IsTableSource(IDeclaration declaration)
		{
			bool result = false;
			// Aliases, synonyms and unnamed queries are not table sources by type alone. They
			// qualify through what they reference, so the check recurses along the reference
			// chain.
			if(declaration.Type == DeclarationType.Alias || 
				declaration.Type == DeclarationType.Synonym || 
				declaration.Type == DeclarationType.UnnamedQuery)
			{
				if((declaration as SubqueryReferenceDeclaration) != null)
					result = true;
				else
				{
					ReferenceDeclaration refdecl = declaration as ReferenceDeclaration;
					// A completed alias counts by itself. Any other reference counts only if its
					// target is, in turn, a table source.
					result = refdecl != null && ((refdecl.Type == DeclarationType.Alias && refdecl.State == ReferenceState.Completed) ||
					(refdecl.ReferencedDeclaration != null && IsTableSource(refdecl.ReferencedDeclaration)));
				}
			}
			else if(declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
			{
				ITypedDeclaration typeDecl = declaration as ITypedDeclaration;
				ICompositeDeclaration compositeDecl = declaration as ICompositeDeclaration;
				// Variables and parameters return here without reaching the TableSourceTypes mask.
				// They qualify only if typed as a user table type or if they have composite
				// members. A variable of a scalar type is therefore not a table source, even
				// though Variable is in the mask.
				return typeDecl != null && typeDecl.TypeDeclaration != null && typeDecl.TypeDeclaration.Type == DeclarationType.UserTableType ||
					compositeDecl != null && !compositeDecl.Members.IsEmpty;
			}
			else
				result = (declaration.Type & TableSourceTypes) != DeclarationType.None;
			return result;
		}
		
		/// <summary>
		/// Find object at the particular path (node path)
		/// </summary>
		/// <param name="nodePath">Node's names of nested object from root to the one that look for, like "TABLE", "COLUMN"</param>
		/// <returns>Node found or null</returns>
		public TypesTreeNode FindNode(params DbObjectType[] nodePath)
		{
			TypesTreeNode node = null;
			// An empty path returns the root itself rather than null.
			if(nodePath.Length != 0)
			{
				TypesTreeNode currentLevel = Root;
				int i = 0;
				for(; i < nodePath.Length && currentLevel != null; i++)
				{
					DbObjectType type = nodePath[i];
					// SingleOrDefault throws if two siblings share a type, so each node's children
					// must have distinct DbObjectType values. If no child matches, it yields null
					// and the loop stops.
					currentLevel = currentLevel.SingleOrDefault(candidate => candidate.Type == type);
				}
				// If the loop stopped early on a null level, i is smaller than the path length and
				// null is returned. For example, a path of (Database, Table) where Database is
				// missing stops with i == 1.
				if(i == nodePath.Length)
					node = currentLevel;
			}
			else
				node = Root;
			return node;
		}

		/// <summary>
		/// Returns bitset of declaration types used to filter all children of the particular node
		/// </summary>
		/// <param name="treeNode">Node to get children mask</param>
		/// <returns>Mask of types</returns>
		public DbObjectType GetChildrenMask(TypesTreeNode treeNode)
		{
			// A null or childless node yields Unknown.
			DbObjectType mask = DbObjectType.Unknown;
			if(treeNode != null)
			{
				foreach(var childNode in treeNode)
				{
					// The mask collects every descendant, not just direct children. For example, a
					// table with columns that themselves have children yields the OR of all those
					// types.
					mask |= childNode.Type | GetChildrenMask(childNode);
				}
			}
			return mask;
		}

		/// <summary>
		/// Find object at the particular path (node path) and returns bitset of declaration types used 
		/// to filter all of its children
		/// </summary>
		/// <param name="nodePath">Sequence of the children names leading to the object that should be found</param>
		/// <returns>Mask of types</returns>
		public DbObjectType GetChildrenMask(params DbObjectType[] nodePath)
		{
			TypesTreeNode treeNode = this.FindNode(nodePath);
			return this.GetChildrenMask(treeNode);
		}

		/// <summary>
		/// Create types tree root
		/// </summary>
		/// <returns>Types tree root</returns>
		protected abstract TypesTreeNode InitializeRoot();

		/// <summary>
		/// Gets the list of supported data types
		/// </summary>
		/// <returns>Data type nodes</returns>
		protected abstract IList<TypesTreeNode> GetDataTypes();

		#endregion
	}
}
namespace Devart.SytaTor.ZalbeLia
{
	using System;
	using System.Drawing;
	using Devart.SytaTor;
	using Devart.SytaTor.DeclarationRepository;
	using Devart.SytaTor.LanguageService;
	using Devart.SytaTor.LanguageService.Lexer;
	using Devart.Shell;

	/// <summary>Abstract class represents default implementation of <see cref="IContextHelper"/> interface. </summary>
	public abstract class ContextHelperBase: IContextHelper
	{
		/// <summary>IOC container to get dependencies.</summary>
		protected readonly IIocContainer container;
		/// <summary>ZalbeLia controller.</summary>
		protected readonly IZalbeLiaController controller;
		/// <summary>Name converter for database objects.</summary>
		protected readonly ISchemaObjectNameConverter nameConverter;

		/// <summary>Initializes a new instance of the <see cref="ContextHelperBase"/> class.</summary>
		/// <param name="container">IOC container to get dependencies.</param>
		/// <param name="controller">ZalbeLia controller.</param>
		public ContextHelperBase(IIocContainer container, IZalbeLiaController controller)
		{
			this.container = container;
			this.controller = controller;
			this.nameConverter = container.Resolve<ISchemaObjectNameConverter>();
		}

		public virtual bool PreUpdateCheck(Point position)
		{
			return true;
		}

		/// <summary>Gets value indicating whether the context detector must cut parser tokens to position.</summary>
		public virtual bool NeedCutTextToPosition
		{
			get { return false; }
		}

		/// <summary>Gets value indicating whether the statement boundaries must be included in syntax context.</summary>
		public virtual bool IncludeStatementBorders
		{
			get { return false; }
		}

		/// <summary>Gets a value indicating whether parser must read an extra token appeared after the statement context.</summary>
		/// <value><c>true</c> if need extra read token after end; otherwise, <c>false</c>.</value>
		public virtual bool GetTokenAfterEnd
		{
			get { return false; }
		}

		/// <summary>Creates additional <see cref="EntireContext"/> that will collected together with other contexts.</summary>
		/// <param name="position">Position in editor.</param>
		/// <param name="environment">Object that represents the state of the editor.</param>
		/// <returns>An <see cref="EntireContext"/>.</returns>
		public virtual EntireContext CreateCustomContext(Point position, IZalbeLiaEnvironmentDescriptor environment)
		{
			return null;
		}

		private static bool SpansEqual(TextSpan spanFirst, TextSpan spanSecond)
		{
			// Two null spans count as equal, and a null span never equals a non-null one.
			// Otherwise all four edges must match.
			return (spanFirst == null) && (spanSecond == null) || (spanFirst != null) && (spanSecond != null) &&
				   (spanFirst.Bottom == spanSecond.Bottom) && (spanFirst.Top == spanSecond.Top) &&
				   (spanFirst.Right == spanSecond.Right) && (spanFirst.Left == spanSecond.Left);
		}

		/// <summary>Checks whether syntax must be detected.</summary>
		/// <param name="span">Statement span.</param>
		/// <param name="position">Point of editor.</param>
		/// <returns>Value that indicates is syntax context must be detected.</returns>
		public virtual bool NeedDetectSyntaxContext(TextSpan span, Point position)
		{
			// Need to update syntax context with incoming context detection.
			return ((controller.CurrentContext == null) || (controller.CurrentContext.Position != position) ||
				!SpansEqual(controller.CurrentContext.StatementSpan, span));
		}

		/// <summary>Creates detector specific syntax context.</summary>
		/// <param name="state">Context detector state.</param>
		/// <param name="relativePoint">Point of editor.</param>
		/// <param name="afterEnd">Token read after the statement end.</param>
		/// <param name="cutOffset">Offset with that code context has been cut.</param>
		/// <param name="cutToOffset">True if need cut context to editor offset.</param>
		/// <returns>Value indicating the type of the syntax context depends on detector.</returns>
		public virtual ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint,
			IToken afterEnd, out Point cutOffset, bool cutToOffset)
		{
			// The extra token after the end is ignored by default. Only overrides that need it
			// should take this overload.
			return CreateSyntaxContext(state, relativePoint, out cutOffset, cutToOffset);
		}
		public virtual ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, out Point cutOffset, bool cutToOffset)
		{
			// The out value must be assigned even when no context is created.
			cutOffset = Point.Empty;
			return null;
		}

		public abstract IContextDetectorState CreateState(ISyntaxSchema syntaxSchema);

		/// <summary>Determine whether need to detect syntax context depends on new syntax context.</summary>
		/// <param name="newSyntax">New syntax context.</param>
		/// <returns>Value indicating whether need to detect code context with new syntax context.</returns>
		public virtual bool NeedDetectCodeContext(ISyntaxContext newSyntax)
		{
			// A null new syntax context never triggers code detection. Otherwise detection runs
			// when the current context has no syntax context or when the start has moved.
			return (newSyntax != null) && ((controller.CurrentContext == null) ||
					(controller.CurrentContext.SyntaxContext == null) || (controller.CurrentContext.SyntaxContext.Start != newSyntax.Start));
		}

		/// <summary>Determine whether context is changed and need refresh depends on syntax context and code context.</summary>
		/// <param name="newSyntax">New syntax context.</param>
		/// <param name="newCode">New code context.</param>
		/// <param name="status">Context status.</param>
		/// <returns>Value indicating whether context must be changed.</returns>
		public virtual bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
		{
			return status == ContextStatus.CodeContextUpdated;
		}

		public virtual void CheckContextSuppressed(IToken token, IToken previousToken, RelativePosition caretPosition)
		{
		}

		/// <summary>Gets value indicating whether would need to reset code context.</summary>
		/// <param name="newSyntax">New syntax context.</param>
		/// <returns>Value indicating whether need to reset code context.</returns>
		public bool ResetCodeContext(ISyntaxContext newSyntax)
		{
			// A missing syntax context means the code context has to be cleared.
			return newSyntax == null;
		}

		/// <summary>Gets cut offset for complex identifier state.</summary>
		/// <param name="complexState">Complex identifier state.</param>
		/// <param name="relativePoint">The relative point.</param>
		/// <returns>Offset.</returns>
		protected Point GetCutOffset(ComplexIdentifierStateBase complexState, Point relativePoint)
		{
			var tokens = complexState.Tokens;
			// When there are no tokens, or the first one is null, the cut offset falls back to the
			// caller's point.
			if(tokens != null && tokens.Count > 0)
			{
				var token = tokens[0].Item1;
				if(token != null)
					return token.Start;
			}
			return relativePoint;
		}
	}

	/// <summary>Class to process context detection information.</summary>
	public class ContextProcessData
	{
		private readonly IZalbeLiaController controller;
		private readonly Point absolutePosition;
		private readonly IContextHelper helper;
		public ContextStatus Status;
		public EntireContext Context;
		public Point RelativePosition;
		public Point CutOffset;

		/// <summary>Initializes a new instance of the <see cref="ContextProcessData"/> class.</summary>
		/// <param name="controller">ZalbeLia controller</param>
		/// <param name="absolutePosition">Absolute position in text.</param>
		public ContextProcessData(IZalbeLiaController controller, Point absolutePosition)
		{
			this.controller = controller;
			this.absolutePosition = absolutePosition;
			this.helper = controller.ContextHelper;
		}

		/// <summary>Gets ZalbeLia controller.</summary>
		public IZalbeLiaController Controller
		{
			get { return controller; }
		}

		/// <summary>Gets absolute position in editor.</summary>
		public Point AbsolutePosition
		{
			get { return absolutePosition; }
		}

		/// <summary>Gets helper for context detection.</summary>
		public IContextHelper Helper
		{
			get { return helper; }
		}
	}
}
namespace ysxA
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using Devart.SytaTor.ZalbeLia;
	using Devart.Shell;

	internal class SnippetInsertionState
	{
		private readonly CodeSnippet snippet;
		private readonly ITextHighlighter markControl;
		public Point Position;
		public List<SnippetMacros> Macros;
		public Devart.Shell.TextSpan SpanOfTranslatedSnippet;
		public Wsvd SnippetBehavior;
		/// <summary>
		/// -1 means no region has been selected yet, so the first NextError moves to region 0.
		/// </summary>
		private int currentMarkedRegionIndex = -1;

		public SnippetInsertionState(CodeSnippet snippet, ITextHighlighter markControl)
		{
			this.snippet = snippet;
			this.markControl = markControl;
		}

		public CodeSnippet Snippet
		{
			get { return snippet; }
		}

		public ITextHighlighter MarkControl
		{
			get { return markControl; }
		}

		public IList<IHighlightTextMarker> Markers
		{
			// Markers are fetched again on every access, so the count can change between calls. A
			// missing marker list is treated as empty.
			get { return markControl.GetMarkers("NavigableSnippetMarker") ?? new List<IHighlightTextMarker>(0); }
		}

		public Wsvd CurrentMarker
		{
			get
			{
				IList<IHighlightTextMarker> markers = Markers;

				// The index is checked against the current count because markers may have been
				// removed since the index was last set. An out-of-range index yields null rather
				// than throwing.
				if ((currentMarkedRegionIndex < 0) || (currentMarkedRegionIndex > markers.Count - 1))
				{
					return null;
				}

				// A marker that is not a Wsvd also yields null.
				return markers[currentMarkedRegionIndex] as Wsvd;
			}
		}

		public void NextError()
		{
			// Moves forward and wraps to the first region. With no markers the index becomes 0,
			// and CurrentMarker then returns null.
			if (++currentMarkedRegionIndex >= Markers.Count)
			{
				currentMarkedRegionIndex = 0;
			}
		}

		public void PreviousError()
		{
			// Moves back and wraps to the last region. With no markers the index becomes -1.
			if (--currentMarkedRegionIndex < 0)
			{
				currentMarkedRegionIndex = Markers.Count - 1;
			}
		}
	}

	internal class FormAccessibleObject : AccessibleObject
	{
		private readonly Form form;

		public FormAccessibleObject(Form form)
		{
			this.form = form;
			// The handler stays attached for as long as the form lives and is not detached
			// anywhere here.
			OwnerForm.VisibleChanged += OnFormVisibleChanged;
		}

		private void OnFormVisibleChanged(object sender, EventArgs e)
		{
			// Showing and hiding publish different events, but both carry the same argument type
			// with the form and this object.
			if (OwnerForm.Visible)
			{
				ServiceManager.Events.GetEvent<NonAccessibleFormShown>().Publish(this,
					new NonAccessibleFormVisibilityChangedEventArgs(OwnerForm, this));
			}
			else
			{
				ServiceManager.Events.GetEvent<NonAccessibleFormClosed>().Publish(this,
					new NonAccessibleFormVisibilityChangedEventArgs(OwnerForm, this));
			}
		}

		public Form OwnerForm
		{
			get { return form; }
		}

		public override string Name
		{
			get
			{
				// The getter always reports the form's name, so a value passed to the setter is
				// not what reading Name returns.
				return OwnerForm.Name;
			}

			set
			{
				base.Name = value;
			}
		}

		public override Rectangle Bounds
		{
			get
			{
				return OwnerForm.Bounds;
			}
		}

		public override AccessibleRole Role
		{
			get { return AccessibleRole.Window; }
		}
	}
}
