/*
 * Shows a preview dialog for a rename refactoring, where the user can choose which hits to rename
 * and see the result per file. A nested background builder turns each incoming CodeRefactorItem
 * into a PreviewRefactorItem and files it per document in a dictionary. It also adds tree nodes
 * under a declaration node and optional strings and comments nodes, creating them on the form's
 * thread through Invoke. Building starts once the form's handle exists, and its Done event
 * finishes initialization. Selecting a node loads that file's text, applies the checked renames in
 * the preview editor and marks each hit.
 */
using System.Linq;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
	public class CodeRefactorPreviewForm : Devart.SytaTor.RenamePreviewForm
	{
		private Devart.SytaTor.RenameOptions renameOptions;

		private CodeRefactorPreviewForm.PreviewFormTreeBuilder builder;

		private System.Collections.Generic.IEnumerable<PreviewRefactorItem> currentResultsList;

		private string currentFileMoniker;

		public CodeRefactorPreviewForm(Devart.Shell.IIocContainer container, Devart.SytaTor.RenameOptions renameOptions, System.Collections.Generic.IEnumerable<CodeRefactorItem> resultsList) : base(Devart.SytaTor.IocContainerExtensions.ResolveDbLanguage(container), false)
		{
			this.renameOptions = renameOptions;
			this.currentFileMoniker = string.Empty;
			// Quotes are stripped from both names so the label shows bare identifiers;
			// lbRename.Text is used as a format string with the old name as {0} and the new name
			// as {1}.
			string arg = this.languageService.NameConverter.ClearQuotes(renameOptions.OldName);
			string arg2 = this.languageService.NameConverter.ClearQuotes(renameOptions.NewName);
			this.lbRename.Text = string.Format(this.lbRename.Text, arg, arg2);
			this.builder = new CodeRefactorPreviewForm.PreviewFormTreeBuilder(container, this, renameOptions, resultsList);
			this.builder.Done += new System.EventHandler<Devart.Shell.AsyncOperationEventArgs>(this.builder_Done);
		}

		protected override string HelpKeyword
		{
			get
			{
				return Devart.SytaTor.Utils.DbHelpKeywords.CodeRefactoringPreviewDialog;
			}
		}

		/// <summary>
		/// The builder is started here rather than in the constructor because its work calls Invoke
		/// on this form, which needs a window handle.
		/// </summary>
		protected override void OnHandleCreated(System.EventArgs e)
		{
			base.OnHandleCreated(e);
			this.builder.Start(false);
		}

		/// <summary>
		/// The Done handler is detached and the builder cancelled so a still-running build cannot
		/// call FinishInitialization on a disposed form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			this.builder.Done -= new System.EventHandler<Devart.Shell.AsyncOperationEventArgs>(this.builder_Done);
			this.builder.Cancel();
		}

		protected override void NodeCheckStateChanged(Crownwood.DotNetMagic.Controls.Node node)
		{
			PreviewRefactorItem previewRefactorItem = node.Tag as PreviewRefactorItem;
			if (previewRefactorItem != null)
			{
				// A Mixed state counts as checked, so a partly checked parent keeps its own item
				// renamed.
				previewRefactorItem.PerformRenaming = (node.CheckState == Crownwood.DotNetMagic.Controls.CheckState.Mixed || node.CheckState == Crownwood.DotNetMagic.Controls.CheckState.Checked);
				// Only items of the file now shown are queued, because the other files' preview
				// text is rebuilt from PerformRenaming when they are next selected.
				if (Devart.Shell.Common.Utils.MiscUtils.CompareMonikers(previewRefactorItem.Address.Moniker, this.currentFileMoniker))
				{
					this.toUpdateResultsList.Add(previewRefactorItem);
				}
			}
		}

		protected override void EndUpdateAfterCheck()
		{
			// The cast requires every queued entry to be a PreviewRefactorItem.
			System.Collections.Generic.List<PreviewRefactorItem> list = this.toUpdateResultsList.ConvertAll<PreviewRefactorItem>((Devart.SytaTor.IRefactorItem a) => (PreviewRefactorItem)a);
			list.Sort(new PreviewItemsComparer());
			// The sorted list is written back in reverse, so the queue ends in descending comparer
			// order: sorted [a, b, c] with num = 2 gives slot 2 = a, slot 1 = b, slot 0 = c.
			int num = list.Count - 1;
			for (int i = 0; i < list.Count; i++)
			{
				this.toUpdateResultsList[num - i] = list[i];
			}
			base.EndUpdateAfterCheck();
		}

		protected override void AfterSelect(Crownwood.DotNetMagic.Controls.Node node)
		{
			base.AfterSelect(node);
			object tag = node.Tag;
			PreviewRefactorItem previewRefactorItem = tag as PreviewRefactorItem;
			if (previewRefactorItem != null)
			{
				this.ShowFileContent(previewRefactorItem);
				this.NavigateToResult(previewRefactorItem);
				return;
			}
			// A string tag is a file node's moniker, so the file is shown with nothing selected in
			// it; category nodes have a null tag and are ignored.
			if (tag is string)
			{
				this.ShowFileContent(tag);
				this.NavigateToResult(null);
			}
		}

		protected override void Apply()
		{
			base.Apply();
			base.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void AddNode(Crownwood.DotNetMagic.Controls.Node node)
		{
			this.tvChanges.Nodes.Add(node);
		}

		/// <summary>
		/// Returns the text editor of an already open document, or null when the document is not
		/// open or the view has no editor. The view is "Code" unless the item's address is a search
		/// result naming its own view, and a control that only wraps an editor through
		/// ITextEditSupport is unwrapped.
		/// </summary>
		private Devart.Shell.ITextEditor GetEditor(object item)
		{
			string viewId = "Code";
			string moniker = this.GetMoniker(item);
			Devart.SytaTor.IRefactorItem refactorItem = item as Devart.SytaTor.IRefactorItem;
			if (refactorItem != null)
			{
				Devart.Shell.ISearchResult searchResult = refactorItem.Address as Devart.Shell.ISearchResult;
				if (searchResult != null)
				{
					viewId = searchResult.DocumentView;
				}
			}
			Devart.Shell.IDocument document = Devart.Shell.ServiceManager.Documents.FindDocument(moniker);
			if (document == null)
			{
				return null;
			}
			Devart.Shell.IDocumentView documentView = document.Views[viewId];
			if (documentView == null || documentView.Control == null)
			{
				return null;
			}
			Devart.Shell.ITextEditor textEditor = documentView.Control as Devart.Shell.ITextEditor;
			if (textEditor == null)
			{
				Devart.Shell.ITextEditSupport textEditSupport = documentView.Control as Devart.Shell.ITextEditSupport;
				if (textEditSupport != null)
				{
					textEditor = textEditSupport.Editor;
				}
			}
			return textEditor;
		}

		/// <summary>
		/// Prefers the open editor's current text and otherwise reads the file from disk with its
		/// detected encoding; a read failure is traced and yields null, as does a missing file.
		/// </summary>
		private string GetFileText(object item)
		{
			string moniker = this.GetMoniker(item);
			Devart.Shell.ITextEditor editor = this.GetEditor(item);
			if (editor != null)
			{
				return editor.Text;
			}
			if (System.IO.File.Exists(moniker))
			{
				try
				{
					using (System.IO.StreamReader streamReader = new System.IO.StreamReader(moniker, Devart.Shell.Common.Utils.FileUtils.GetFileEncoding(moniker), true))
					{
						return streamReader.ReadToEnd();
					}
				}
				catch (System.Exception ex)
				{
					Devart.Shell.Common.Tracer.WriteException(ex);
				}
			}
			return null;
		}

		/// <summary>
		/// Non-refactor items are file-node tags, whose string form is the moniker itself.
		/// </summary>
		private string GetMoniker(object item)
		{
			Devart.SytaTor.IRefactorItem refactorItem = item as Devart.SytaTor.IRefactorItem;
			if (refactorItem == null)
			{
				return item.ToString();
			}
			return refactorItem.Address.Moniker;
		}

		/// <summary>
		/// Does nothing when the same file is already shown, so moving between hits of one file
		/// keeps the existing preview and markers.
		/// </summary>
		private void ShowFileContent(object item)
		{
			string moniker = this.GetMoniker(item);
			if (Devart.Shell.Common.Utils.MiscUtils.CompareMonikers(this.currentFileMoniker, moniker))
			{
				return;
			}
			this.currentResult = null;
			if (this.currentResultsList != null)
			{
				// Markers of the previous file's items are deleted and cleared before switching,
				// so stale markers do not stay in the preview editor.
				foreach (Devart.SytaTor.IRefactorItem current in this.currentResultsList)
				{
					if (current.TextMarker != null)
					{
						current.TextMarker.Delete();
						current.TextMarker = null;
					}
				}
			}
			this.currentFileMoniker = moniker;
			System.Collections.Generic.IEnumerable<PreviewRefactorItem> byFile = this.builder.GetByFile(this.currentFileMoniker);
			this.currentResultsList = byFile;
			string fileText = this.GetFileText(item);
			if (fileText == null)
			{
				// A file that cannot be read ends the dialog with Cancel after reporting which
				// moniker failed.
				Devart.Shell.ServiceManager.Messages.ShowError(null, Devart.SytaTor.ZalbeLiaSR.CannotAccessFileToRename, new object[]
				{
					this.currentFileMoniker
				});
				base.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				return;
			}
			// Only items with PerformRenaming set are replaced, each span of the original text
			// getting the new name, so unchecked hits stay as they were.
			previewEditor.Text = Devart.Shell.Common.Utils.FindReplaceUtils.ReplaceInString(fileText, from s in byFile
			where s.PerformRenaming
			select s into s
			select new System.Collections.Generic.KeyValuePair<Devart.Shell.TextSpan, string>(s.Address.TextSpan, s.RenameWithText)).ToString();
			previewEditor.Markers.BeginUpdate();
			// Hits are grouped by line because a rename changes the positions of later text only
			// on the same line. Within a line, items keep the order in which the builder added
			// them, after its PreviewItemsComparer sort.
			foreach (System.Linq.IGrouping<int, PreviewRefactorItem> current2 in from f in this.currentResultsList
			group f by f.Address.TextSpan.Top)
			{
				int dx = 0;
				foreach (PreviewRefactorItem current3 in current2)
				{
					Devart.Shell.TextSpan span = this.GetSpan(current3, dx);
					// dx carries the growth of earlier renamed items into later ones on that line.
					// Renaming "emp" to "employee" adds 5, so the next renamed hit on the line
					// starts 5 columns further right.
					dx += span.Size.Width - current3.Address.TextSpan.Size.Width;
					current3.TextMarker = previewEditor.Markers.Add(Devart.Shell.TextMarkerType.Custom1, span);
				}
			}
			previewEditor.Markers.EndUpdate();
		}

		/// <summary>
		/// Unchecked items keep their original span. A renamed item's left edge moves by dx, and
		/// its right edge also moves by the length difference: "emp" to "employee" at columns 10 to
		/// 13 with dx = 0 becomes 10 to 18.
		/// </summary>
		private Devart.Shell.TextSpan GetSpan(PreviewRefactorItem item, int dx)
		{
			if (!item.PerformRenaming)
			{
				return item.Address.TextSpan;
			}
			Devart.Shell.TextSpan result = new Devart.Shell.TextSpan(item.Address.TextSpan.Start, item.Address.TextSpan.End);
			result.Left += dx;
			result.Right += dx + item.RenameWithText.Length - item.OriginalText.Length;
			return result;
		}

		private void builder_Done(object sender, Devart.Shell.AsyncOperationEventArgs e)
		{
			this.FinishInitialization();
		}

		/// <summary>
		/// Builds the preview tree and the per-file item lists as an asynchronous operation owned
		/// by the form.
		/// </summary>
		private class PreviewFormTreeBuilder : Devart.Shell.Common.AsyncOperation.AsyncOperation
		{
			private Devart.Shell.IIocContainer container;

			private Devart.SytaTor.RenameOptions renameOptions;

			private CodeRefactorPreviewForm form;

			/// <summary>
			/// Keys come from MakeKeyFromMoniker, so file monikers differing only in case share one
			/// list.
			/// </summary>
			private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<PreviewRefactorItem>> resultsByFiles;

			private System.Collections.Generic.IEnumerable<System.Linq.IGrouping<string, PreviewRefactorItem>> byFilesEnumerator;

			private Crownwood.DotNetMagic.Controls.Node declarationNode;

			private Crownwood.DotNetMagic.Controls.Node stringsNode;

			private Crownwood.DotNetMagic.Controls.Node commentsNode;

			public PreviewFormTreeBuilder(Devart.Shell.IIocContainer container, CodeRefactorPreviewForm form, Devart.SytaTor.RenameOptions options, System.Collections.Generic.IEnumerable<CodeRefactorItem> itemsList) : base(form)
			{
				this.container = container;
				this.form = form;
				this.renameOptions = options;
				this.resultsByFiles = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<PreviewRefactorItem>>();
				// This query is lazy: GetOriginalText, GetTextLine, the sort and the grouping run
				// only when DoWork enumerates it, not in the constructor.
				this.byFilesEnumerator = itemsList
					.Select(f => new PreviewRefactorItem(f)
					{
						OriginalText = this.GetOriginalText(f),
						RenameWithText = options.NewName,
						MatchTextLine = this.GetTextLine(f)
					})
					.OrderBy(f => f, new PreviewItemsComparer())
					.GroupBy(f => this.MakeKeyFromMoniker(f.Address.Moniker));
				Devart.SytaTor.DeclarationRepository.IDeclarationRenderer renderer = container.Resolve<Devart.SytaTor.DeclarationRepository.IDeclarationRenderer>(new object[0]);
				// First throws on an empty sequence, so at least one item is required, and its
				// declaration supplies the root node's icon.
				Devart.SytaTor.DeclarationRepository.IDeclaration declaration = itemsList.First<CodeRefactorItem>().Declaration;
				// The declaration node starts without text; BuildNode fills it in when the
				// Declaration item arrives.
				this.declarationNode = form.CreateTreeViewNode(string.Empty, null, renderer.GetImageIndex(declaration.Type));
				this.form.AddNode(this.declarationNode);
				this.stringsNode = null;
				if (this.renameOptions.LookInStrings)
				{
					this.stringsNode = form.CreateTreeViewNode(Devart.Shell.GlossaryRes.Strings, null, 32);
					this.form.AddNode(this.stringsNode);
				}
				this.commentsNode = null;
				if (this.renameOptions.LookInComments)
				{
					this.commentsNode = form.CreateTreeViewNode(Devart.Shell.GlossaryRes.Comments, null, 32);
					this.form.AddNode(this.commentsNode);
				}
			}

			/// <summary>
			/// The Dictionary indexer throws when no items were recorded for the moniker, so this
			/// is only valid for files reached through built nodes.
			/// </summary>
			public System.Collections.Generic.IEnumerable<PreviewRefactorItem> GetByFile(string moniker)
			{
				return this.resultsByFiles[this.MakeKeyFromMoniker(moniker)];
			}

			protected override void DoWork()
			{
				foreach (System.Linq.IGrouping<string, PreviewRefactorItem> current in this.byFilesEnumerator)
				{
					foreach (PreviewRefactorItem current2 in current)
					{
						this.AddToDictionaty(current2);
						this.BuildNode(current2);
					}
				}
				// A category that received no hits is relabelled to say there is nothing to update
				// instead of being left empty.
				if (this.stringsNode != null && this.stringsNode.Nodes.Count == 0)
				{
					this.stringsNode.Text = Devart.SytaTor.ProviderSR.NoStringsToUpdate;
				}
				if (this.commentsNode != null && this.commentsNode.Nodes.Count == 0)
				{
					this.commentsNode.Text = Devart.SytaTor.ProviderSR.NoCommentsToUpdate;
				}
			}

			private void BuildNode(PreviewRefactorItem item)
			{
				Crownwood.DotNetMagic.Controls.Node node = null;
				RefactorItemType type = item.RealItem.Type;
				switch (type)
				{
				case RefactorItemType.Reference:
					node = this.declarationNode;
					break;
				// The declaration item gets no child node: the root node itself becomes its node,
				// with the item as Tag and the converted full name as text, and the method returns
				// early.
				case RefactorItemType.Declaration:
				{
					System.Collections.Generic.List<string> fullName = Devart.SytaTor.DeclarationRepository.DeclarationExtensions.GetFullName(item.RealItem.Declaration, null);
					string text = this.container.Resolve<Devart.SytaTor.ISchemaObjectNameConverter>(new object[0]).Build(fullName.ToArray());
					this.declarationNode.Key = item.RealItem;
					this.declarationNode.Tag = item;
					this.declarationNode.Text = Devart.SytaTor.HighlightNodeVC.PrepareText(text);
					node = this.declarationNode;
					return;
				}
				case RefactorItemType.String:
					node = this.stringsNode;
					break;
				case RefactorItemType.Comment:
					node = this.commentsNode;
					break;
				default:
					return;
				}
				// The whole source line, trimmed, becomes the leaf's caption, with the item as its
				// Tag so selecting it can navigate there.
				string textLine = item.MatchTextLine;
				if (!string.IsNullOrEmpty(textLine))
				{
					textLine = textLine.Trim();
				}
				Crownwood.DotNetMagic.Controls.Node fileNode = this.GetFileNode(node, item.Address.Moniker);
				this.form.Invoke(new System.Action(delegate
				{
					Crownwood.DotNetMagic.Controls.Node node2 = this.form.CreateTreeViewNode(textLine, item, 48);
					fileNode.Nodes.Add(node2);
				}));
			}

			private void AddToDictionaty(PreviewRefactorItem item)
			{
				string key = this.MakeKeyFromMoniker(item.Address.Moniker);
				System.Collections.Generic.List<PreviewRefactorItem> list;
				if (!this.resultsByFiles.TryGetValue(key, out list))
				{
					list = new System.Collections.Generic.List<PreviewRefactorItem>();
					this.resultsByFiles.Add(key, list);
				}
				list.Add(item);
			}

			/// <summary>
			/// Only file documents are lowercased, making file keys case-insensitive while other
			/// monikers stay exact.
			/// </summary>
			private string MakeKeyFromMoniker(string moniker)
			{
				if (Devart.Shell.ServiceManager.Documents.IsFileDocument(moniker))
				{
					return moniker.ToLower();
				}
				return moniker;
			}

			/// <summary>
			/// Reads the hit's current text from the open editor on the target's thread. When the
			/// document is not open, it assumes the text equals the old name.
			/// </summary>
			private string GetOriginalText(CodeRefactorItem item)
			{
				string result = string.Empty;
				base.Target.Invoke(new System.Action(delegate
				{
					Devart.Shell.ITextEditor editor = this.form.GetEditor(item);
					result = ((editor != null) ? editor.GetSpanText(item.Address.TextSpan) : this.renameOptions.OldName);
				}), new object[0]);
				return result;
			}

			/// <summary>
			/// The hit's line comes from the open editor when there is one, else from disk. The
			/// disk path skips TextSpan.Top lines, so Top = 3 skips three lines and returns the
			/// fourth. Null means the file is missing or too short.
			/// </summary>
			private string GetTextLine(CodeRefactorItem item)
			{
				Devart.Shell.ITextAddress address = item.Address;
				string moniker = address.Moniker;
				Devart.Shell.ITextEditor editor = this.form.GetEditor(item);
				if (editor != null)
				{
					string result = string.Empty;
					base.Target.Invoke(new System.Action(delegate
					{
						result = editor.GetLine(address.TextSpan.Top);
					}), new object[0]);
					return result;
				}
				if (System.IO.File.Exists(moniker))
				{
					using (System.IO.StreamReader streamReader = new System.IO.StreamReader(moniker, Devart.Shell.Common.Utils.FileUtils.GetFileEncoding(moniker), true))
					{
						for (int i = 0; i < address.TextSpan.Top; i++)
						{
							if (streamReader.EndOfStream)
							{
								break;
							}
							streamReader.ReadLine();
						}
						if (!streamReader.EndOfStream)
						{
							return streamReader.ReadLine();
						}
					}
				}
				return null;
			}

			/// <summary>
			/// File nodes are found by comparing monikers with their string tags, so each file gets
			/// one node per category. A new node shows the open document's name when there is one,
			/// else the moniker.
			/// </summary>
			private Crownwood.DotNetMagic.Controls.Node GetFileNode(Crownwood.DotNetMagic.Controls.Node rootNode, string moniker)
			{
				foreach (Crownwood.DotNetMagic.Controls.Node node in rootNode.Nodes)
				{
					if (Devart.Shell.Common.Utils.MiscUtils.CompareMonikers(moniker, (string)node.Tag))
					{
						return node;
					}
				}
				string name = moniker;
				Devart.Shell.IDocumentService documents = Devart.Shell.ServiceManager.Documents;
				if (documents.IsFileDocument(moniker))
				{
					Devart.Shell.IDocument document = documents.FindDocument(moniker);
					if (document != null)
					{
						name = document.Name;
					}
				}
				Crownwood.DotNetMagic.Controls.Node node2 = null;
				base.Target.Invoke(new System.Action(delegate
				{
					node2 = this.form.CreateTreeViewNode(name, moniker, this.GetFileIconIndex(moniker));
					rootNode.Nodes.Add(node2);
				}), new object[0]);
				return node2;
			}

			/// <summary>
			/// The icon comes from the open document, else from the current project's item for the
			/// moniker when the project service is loaded; -1 means none was found.
			/// </summary>
			private int GetFileIconIndex(string moniker)
			{
				Devart.Shell.IDocument document = Devart.Shell.ServiceManager.Documents.FindDocument(moniker);
				if (document != null)
				{
					return document.ImageId;
				}
				Devart.Shell.IProject project = Devart.Shell.ServiceManager.IsServiceLoaded(typeof(Devart.Shell.IProjectService)) ? Devart.Shell.ServiceManager.Projects.CurrentProject : null;
				if (project != null)
				{
					Devart.Shell.INode itemByMoniker = project.GetItemByMoniker(moniker, false);
					if (itemByMoniker != null)
					{
						return itemByMoniker.IconIndex;
					}
				}
				return -1;
			}
		}
	}
}
