using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;
using VelneNo.Editor;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Document;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace KRJ8
{
	/// <summary>
	/// Нэвигатор для SytaTor IDE.
	/// </summary>
	internal class SytaTorNavigator : INavigable
	{
		private readonly IConnectionModelComparer _connectionComparer;
		private readonly IIocContainer _mainContainer;

		/// <summary>
		/// Навигатор для редакторов.
		/// </summary>
		/// <param name="c">Контейнер.</param>
		public SytaTorNavigator(IIocContainer c)
		{
			_mainContainer = c;
			_connectionComparer = c.Resolve<IConnectionModelComparer>();
		}

		/// <summary>
		/// Вызывается для проверки, может ли навигатор обработать указанный путь.
		/// </summary>
		/// <param name="path">Путь, для которого производить проверку.</param>
		/// <returns>Возвращает true, если навигатор может обработать указанный путь; в противном случае - false.</returns>
		public bool IsPathSupported(NavigationPath path)
		{
			string rootPath = path.PathValue.ToString();
			return rootPath == "NavigationRoot.ScriptDbObject" || rootPath == "NavigationRoot.ServerDbObject";
		}

		private bool IsParentCorrect(string type)
		{
			return type == "Database" || type == "Schema" || type == "User" || type == "ApplicationRole" || type == "DatabaseRole";
		}

		private bool IsNameIncorrect(string type, string parentName)
		{
			return type == "Column" || parentName == "Package" || parentName == "PackageBody";
		}

		/// <summary>
		/// Выполняет переход по указанному пути навигации.
		/// Ведет себя идентично как INavigable.Navigate.
		/// Попытка делегировать навигацию другим INavigable'ам.
		/// </summary>
		/// <param name="path">Путь для навигации.</param>
		/// <param name="navigationCompletedAsyncCallback">Функция вызова по факту перехода.</param>
		/// <returns>Task для асинхронного выполнения/ожидания.</returns>
		public Task<NavigationResult> Navigate(NavigationPath path, EventHandler<NavigationResultEventArgs> navigationCompletedAsyncCallback)
		{
			string name = string.Empty;
			// Script paths carry the moniker in the node after the root and the caret point in the
			// node after that.
			bool scriptNavigation = path.PathValue.ToString() == "NavigationRoot.ScriptDbObject";
			Guid editorFactoryId = Guid.Empty;
			if (scriptNavigation)
			{
				path = path.NextPath;
				name = path.PathValue.ToString();
			}
			else
			{
				var res = calcObjectNameAndCurrentPath(path, ref name, ref editorFactoryId);
				// Only the Unknown marker aborts; a null result, which the walk returns when it
				// runs to the end, still counts as success.
				if (res != null && res.PathValue == (object)"Unknown")
				{
					return Task.FromResult(new NavigationResult(NavigationStatus.Failure));
				}
			}

			return getNavigateToDbTask(path, navigationCompletedAsyncCallback, name, scriptNavigation, editorFactoryId);
		}

		/// <summary>
		/// extract schema object name based on schema object navigation path from text span (QW 2015 IDE-specific logic).
		/// </summary>
		/// <param name="path">Schema object navigation path.</param>
		/// <returns>Navigation path extracted from schema object navigation path and its schema name.</returns>
		private NavigationPath calcObjectNameAndCurrentPath(NavigationPath path, ref string name, ref Guid editorFactoryId)
		{
			NavigationPath navigationPath = path;
			IDataConnectionSupport dataConnectionSupport = getCurrentDataContext(navigationPath);
			if (dataConnectionSupport == null)
			{
				return new NavigationPath("Unknown");
			}

			// The path is consumed in pairs of type node followed by name node; skipping two nodes
			// passes the connection node and lands on the first type node.
			navigationPath = navigationPath.NextPath.NextPath;
			if (navigationPath.PathValue == (object)"Unknown")
			{
				return new NavigationPath("Unknown");
			}

			string schName = string.Empty;
			string type = string.Empty;
			ISchemaObjectNameConverter objectNameConverter = ServiceManager.GetContainer(dataConnectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();

			// Each pass reads a type node and the name node after it, so a path with an odd number
			// of nodes after the connection fails on NextPath being null.
			while (navigationPath != null)
			{
				string parentType = navigationPath.PathValue.ToString();
				// The check is made against the type of the previous pair, so a Column or a child
				// of Package or PackageBody stops the walk and the name built so far names the
				// owning object.
				if (IsNameIncorrect(parentType, type))
				{
					break;
				}

				// The first name starts the qualified name; each later one is appended through
				// Build, so a path of Schema, "dbo", Table, "T" yields the converter's form of dbo
				// plus T.
				if (string.IsNullOrEmpty(schName))
				{
					schName = objectNameConverter.Validate(navigationPath.NextPath.PathValue.ToString(),
						ValidateOptions.ObjectTypeFlags, null);
				}
				else
				{
					schName = objectNameConverter.Build(schName, objectNameConverter.Validate(navigationPath.NextPath.PathValue.ToString(),
						ValidateOptions.ObjectTypeFlags, null));
				}

				navigationPath = navigationPath.NextPath.NextPath;
				// A path that ends right after a Database, Schema, User or role pair points at a
				// container rather than an object, so it is rejected as Unknown.
				if (navigationPath == null && IsParentCorrect(parentType))
				{
					return new NavigationPath("Unknown");
				}

				// Remembered after the end check, so the moniker is built from the type of the
				// last pair read.
				type = parentType;
			}

			IDatabaseProvider provider = ServiceManager.GetContainer(dataConnectionSupport.Provider).Resolve<IDatabaseProvider>();
			editorFactoryId = provider.ObjectEditorFactoryId;
			name = DocumentUtils.GenerateObjectMoniker(schName, type, dataConnectionSupport.DataConnection);

			IDbObject dbObject = getObjectFromObjectName(name, dataConnectionSupport);
			if (dbObject == null || dbObject.ObjectType == "Unknown")
			{
				return new NavigationPath("Unknown");
			}

			// Child objects are opened in their owner's editor, so the moniker is rebuilt from the
			// owner's full name and type.
			if (dbObject.OwnerObject != null)
			{
				dbObject = dbObject.OwnerObject;
				name = DocumentUtils.GenerateObjectMoniker(dbObject.FullName, dbObject.ObjectType, dataConnectionSupport.DataConnection);
			}

			return navigationPath;
		}

		/// <summary>
		/// Имени объекта схемы находит объект SytaTor.
		/// </summary>
		/// <param name="objectName">Имя объекта схемы.</param>
		/// <param name="dataConnectionSupport">Провайдер подключения для данного имени.</param>
		/// <returns>Объекта SytaTor, который является наиболее подходящим к параметру <paramref name="objectName"/>.</returns>
		private static IDbObject getObjectFromObjectName(string objectName, IDataConnectionSupport dataConnectionSupport)
		{
			string[] tokens = DocumentUtils.SplitMoniker(objectName);
			// The moniker must split into at least two tokens, the name first and the type second.
			string type = tokens[1];
			string[] schemaName = new string[] { tokens[0] };

			IDbObject dbObject = null;
			try
			{
				IDbObjectCache cache = ServiceManager.GetContainer(dataConnectionSupport.Provider).Resolve<IDbObjectCache>();
				// Any failure while creating the object is swallowed and yields null, which the
				// caller treats as Unknown.
				dbObject = cache.GetManager(dataConnectionSupport).CreateObjectByType(type, true, true, false, null, schemaName);
			}
			catch (System.Exception)
			{
			}

			return dbObject;
		}

		/// <summary>
		/// Adapter between IDE types and data-dependent types (QW 2015-specific logic).
		/// </summary>
		/// <param name="path">Navigation path.</param>
		/// <returns>Data connection support (QW2015) object.</returns>
		private IDataConnectionSupport getCurrentDataContext(NavigationPath path)
		{
			IDataConnectionService connectionService = ServiceManager.GetService<IDataConnectionService>();
			IDataConnectionModelSerializer dataConnectionSerializer = _mainContainer.Resolve<IDataConnectionModelSerializer>();
			// The node after the root holds the connection serialized as XML.
			IDataConnectionModel connectionModel = dataConnectionSerializer.DeserializeFromXmlString(path.NextPath.PathValue.ToString());

			return connectionService.CreateConnection(connectionModel, true, null, false).ConnectionSupport;
		}

		/// <summary>
		/// Асинхронно выполняет навигацию по указанному пути.
		/// </summary>
		/// <param name="path">Путь для навигации.</param>
		/// <param name="navigationCompletedAsyncCallback">Функция обратного вызова после выполнения навигации.</param>
		/// <param name="moniker">Идентификатор объекта (навигации).</param>
		/// <param name="scriptNavigation">True, если выполняется навигация по скриптам.</param>
		/// <param name="editorFactoryId">Идентификатор редактора объекта.</param>
		/// <returns>Task для асинхронного выполнения/ожидания.</returns>
		private async Task<NavigationResult> getNavigateToDbTask(NavigationPath path,
			EventHandler<NavigationResultEventArgs> navigationCompletedAsyncCallback, string moniker,
			bool scriptNavigation, Guid editorFactoryId)
		{
			IDocumentWindow docWindow;
			string editorViewMode = scriptNavigation ? "Code" : string.Empty;

			try
			{
				if (scriptNavigation)
				{
					IDocumentData documentData = new DocumentData { View = editorViewMode };
					docWindow = ServiceManager.UIShell.OpenEditor(moniker, editorFactoryId, documentData, true);
				}
				else
				{
					IDataConnectionSupport dataConnectionSupport = getCurrentDataContext(path);
					IDocument document = DocumentUtils.OpenEditor(moniker, editorFactoryId, dataConnectionSupport, "Code");
					docWindow = document.Window;
					string objectName = string.Empty;
					Guid objectFactoryId = Guid.Empty;
					path = calcObjectNameAndCurrentPath(path, ref objectName, ref objectFactoryId);
				}
			}
			catch (System.NotImplementedException)
			{
				return new NavigationResult(NavigationStatus.Failure);
			}

			if (docWindow == null)
			{
				return !ServiceManager.Features.IsAvailable("DbObjectEditors")
					? new NavigationResult(NavigationStatus.NotSupported)
					: new NavigationResult(NavigationStatus.Failure);
			}

			if (scriptNavigation)
			{
				ITextEditor textEditor = docWindow.Document.Window.Views.Find("Code").Control as ITextEditor;
				if (textEditor != null)
				{
					// The node after the moniker must hold a Point, or this cast throws.
					textEditor.CaretPosition = (Point)path.NextPath.PathValue;
					return new NavigationResult(NavigationStatus.Ok);
				}

				return new NavigationResult(NavigationStatus.Failure);
			}

			var innerNavigable = docWindow.Document as INavigable;
			// Navigation inside an object document waits until its loading task completes, so the
			// inner navigator sees loaded content.
			if (docWindow.Document is IDbObjectDocument dbObjectDocument)
			{
				await dbObjectDocument.GetLoadingTask();
			}

			if (innerNavigable != null)
			{
				// The remaining path is tried first; if the document cannot take it, it falls back
				// to its General view.
				if (path != null && innerNavigable.IsPathSupported(path))
				{
					return await innerNavigable.Navigate(path, navigationCompletedAsyncCallback);
				}

				var objectPath = new NavigationPath("General");
				if (innerNavigable.IsPathSupported(objectPath))
				{
					return await innerNavigable.Navigate(objectPath, navigationCompletedAsyncCallback);
				}

				// Reaching here counts as success only if the document has a Code view holding a
				// text editor.
				ITextEditor textEditor = docWindow.Document.Window.Views.Find("Code")?.Control as ITextEditor;
				return textEditor != null
					? new NavigationResult(NavigationStatus.Ok)
					: new NavigationResult(NavigationStatus.Failure);
			}

			return new NavigationResult(NavigationStatus.Ok);
		}
	}
	
	/// <summary>
	/// Подсветчик текста (редактор | база данных).
	/// </summary>
	internal class ZalbeLiaTextHighlighter : TextHighlighterBase
	{
		/// <summary>
		/// Целевая управляющий элемент контроля.
		/// </summary>
		private readonly ICodeEditor _textEditor;

		/// <summary>
		/// Редактор для вариантов SE (не порт).
		/// </summary>
		private readonly System.Windows.Forms.Control _seEditor;

		/// <summary>
		/// Расширенный интерфейс редактора текста.
		/// </summary>
		private readonly ITextEditorEx _textEditorEx;

		/// <summary>
		/// Использовать ли word-wrap при выделении.
		/// </summary>
		private bool _wordWrap;

		/// <summary>
		/// Конструктор подсветчика
		/// </summary>
		/// <param name="window">Вид окна подсветчика</param>
		/// <param name="textView">Редактор элементов для подсвечивания</param>
		/// <param name="seView">Вид окна для вариантов SE (не порт)</param>
		public ZalbeLiaTextHighlighter(IZalbeLiaWindowHost window, ICodeEditor textView, System.Windows.Forms.Control seView)
			: base(window)
		{
			_textEditor = textView;
			_seEditor = seView;
			// The code editor must also implement ITextEditorEx, or construction throws.
			_textEditorEx = (ITextEditorEx)textView;

			// The paint handler stays attached until DisposeEvents is called.
			AddTextPaintEvent(true);
		}

		private void AddTextPaintEvent(bool add)
		{
			if (add)
			{
				_textEditor.TextPainted += OnTextPainted;
			}
			else
			{
				_textEditor.TextPainted -= OnTextPainted;
			}
		}

		/// <summary>
		/// Обновить представление пользовательского интерфейса.
		/// </summary>
		protected override void UpdateUI()
		{
			if (CanUpdateUI)
			{
				_textEditorEx.Redraw(false);
			}
		}

		/// <summary>
		/// Конвертировать исходную точку в целевую.
		/// </summary>
		/// <param name="source">Исходная точка</param>
		/// <param name="target">Целевая точка</param>
		/// <returns>True конвертирования</returns>
		protected override bool TextToWindow(System.Drawing.Point source, out System.Drawing.Point target)
		{
			target = _textEditor.PosToClient(source.Y, source.X);
			return true;
		}

		/// <summary>
		/// Видим ли маркер подсвечивания в области управляющего элемента.
		/// </summary>
		/// <param name="marker">Маркер подсвечивания</param>
		/// <param name="source">Область управляющего элемента</param>
		/// <returns>True, если маркер виден</returns>
		protected override bool IsMarkerVisible(IHighlightTextMarker marker, System.Drawing.Rectangle source)
		{
			var span = marker.Span;
			if (!_wordWrap)
			{
				// Without word wrap a marker must overlap the visible area both vertically and
				// horizontally.
				return (span.Bottom >= source.Top && span.Right >= source.Left) && (span.Top <= source.Bottom && span.Left <= source.Right);
			}

			// With word wrap any column can appear on screen, so only the line range is compared.
			return (span.Bottom >= source.Top && span.Top <= source.Bottom);
		}

		/// <summary>
		/// Получить прямоугольник видимой области.
		/// </summary>
		/// <returns>Прямоугольник видимой области</returns>
		private Rectangle GetVisibleRect()
		{
			int position, range, firstVisibleLine, visibleLines, firstVisibleColumn, visibleColumns;

			_textEditor.GetScrollInfo(true, out position, out range, out firstVisibleLine, out visibleLines);
			// The out parameters are passed in a different order than in the vertical call, so
			// position and range are reused as scratch values and only the first visible column
			// and count are kept.
			_textEditor.GetScrollInfo(false, out range, out position, out firstVisibleColumn, out visibleColumns);

			System.Drawing.Point point = _textEditorEx.DisplayPointToRealPoint(new System.Drawing.Point(firstVisibleColumn, firstVisibleLine));
			// The far corner is one past the last visible line and column, converted from display
			// to real positions so that folded or wrapped text maps to document coordinates.
			System.Drawing.Point point2 = _textEditorEx.DisplayPointToRealPoint(new System.Drawing.Point(firstVisibleColumn + visibleColumns, firstVisibleLine + visibleLines));

			return Rectangle.FromLTRB(point.X, point.Y, point2.X, point2.Y);
		}

		protected override void DrawMarker(System.Drawing.Graphics g, IHighlightTextMarker marker, Point[] points)
		{
			// Only low-intensity markers with exactly four corner points are drawn as text over
			// the brace background; all others use the base drawing.
			if (marker.Intensity == HighlightIntensity.Low && points.Length == 4)
			{
				// Assumes the control passed as seView is a SyntaxEdit; any other control makes
				// this cast throw.
				SyntaxEdit editor = (SyntaxEdit)_seEditor;
				editor.Painter.BeginPaint(g);
				try
				{
					string text = _textEditor.GetSpanText(marker.Span);

					editor.Painter.TextColor = editor.ForeColor;
					editor.Painter.BackColor = editor.Braces.BackColor;

					// Corners 0 and 2 are taken as opposite corners of the marker rectangle.
					Rectangle rect = new Rectangle(points[0].X, points[0].Y, points[2].X - points[0].X, points[2].Y - points[0].Y);
					editor.Painter.TextOut(text, -1, rect, rect.Left, rect.Top, true, false, -1);
				}
				finally
				{
					// EndPaint runs even when text output throws, so BeginPaint is always paired.
					editor.Painter.EndPaint();
				}

			}
			else
			{
				base.DrawMarker(g, marker, points);
			}
		}

		/// <summary>
		/// Событие прорисовки текста.
		/// </summary>
		/// <param name="sender">Отправитель</param>
		/// <param name="e">Аргументы события</param>
		private void OnTextPainted(object sender, TextPaintEventArgs e)
		{
			// The handler is attached to the code editor but paints only for paint events raised
			// by the seView control.
			if (e.Source != _seEditor)
			{
				return;
			}

			if (markers.Count == 0)
			{
				// Clearing the visible set when there are no markers keeps stale markers from
				// being drawn.
				visibleMarkers = null;
			}
			else
			{
				// Word wrap is read on each paint, so IsMarkerVisible follows the current editor
				// setting.
				_wordWrap = (bool)_textEditor.GetProperty("WordWrap");

				var gutterWidth = (int)_textEditor.GetProperty("GutterWidth");
				var clientSize = (System.Drawing.Size)_textEditor.GetProperty("ClientSize");

				Rectangle controlClientRect = new Rectangle(0, 0, clientSize.Width, clientSize.Height);
				// The drawing area starts after the gutter, so markers are clipped out of the
				// gutter.
				Rectangle rect = Rectangle.FromLTRB(gutterWidth, controlClientRect.Top, controlClientRect.Right, controlClientRect.Bottom);

				DrawMarkers(e.Graphics, rect, GetVisibleRect());
			}
		}

		public void DisposeEvents()
		{
			// Unsubscribing before disposal keeps the editor from calling into a disposed
			// highlighter.
			AddTextPaintEvent(false);

			Dispose();
		}

	}

	internal class EditCompoundAction : ICompoundAction
	{
		private readonly ICodeEditor _codeEditor;

		/// <summary>
		/// Конструктор действия.
		/// </summary>
		/// <param name="textView">Редактор текста для действия</param>
		/// <param name="name">Имя действия</param>
		public EditCompoundAction(ICodeEditor textView, string name)
		{
			_codeEditor = textView;
			// The compound action is opened on construction; Finish or Cancel must follow to close
			// it.
			textView.StartCompoundAction(name);
		}

		/// <summary>
		/// Закончить действия.
		/// </summary>
		public void Finish()
		{
			_codeEditor.FinishCompoundAction();
		}

		/// <summary>
		/// Отменить действия.
		/// </summary>
		public void Cancel()
		{
			// The compound action is closed first so it becomes one undo unit that the undo below
			// can roll back as a whole.
			Finish();
			if (_codeEditor.UndoManager is Devart.Ole.UndoManager.IOleUndoManager undoManager)
			{
				// With the OLE undo manager, UndoTo(null) is passed as the target instead of
				// undoing a single unit.
				undoManager.UndoTo(null);
			}
			else if (((_codeEditor as IDocumentViewControl)?.DocumentView?.Document as IUndoRedo) is IUndoRedo undoRedo)
			{
				undoRedo.Undo();
			}
			else
			{
				// Throws when the editor exposes neither undo mechanism, after the compound action
				// has already been finished.
				throw new System.NotSupportedException("Undo is not supported");
			}
		}
	}
}
