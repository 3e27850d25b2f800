/*
 * Extends the base code-function locator so that each SourceCodeInfo it returns carries, in Tag,
 * an adapter that can later fetch the Roslyn semantic model for that source file. The adapter
 * looks the file up by path in the Visual Studio workspace's current solution at the moment of the
 * call, not when the info was built.
 */
namespace LinqInsight.VisualStudio.SourceInfo {
	using EnvDTE;
	using Microsoft.CodeAnalysis;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.ComponentModelHost;
	using Microsoft.VisualStudio.Editor;
	using Microsoft.VisualStudio.TextManager.Interop;
	using Devart.LinqInsight;
	using Devart.LinqInsight.Roslyn;
	using System;
	using System.Collections.Immutable;
	using System.Linq;
	using System.Threading;

	internal sealed class SourceCodeInfoProvider: CodeFunctionLocator {
		private sealed class RoslynSourceAdapter: RoslynAdapter {
			private String filePath;
			private IServiceProvider serviceProvider;
			private IComponentModel componentModel;
			private IVsEditorAdaptersFactoryService editorAdaptersFactory;

			internal RoslynSourceAdapter(IServiceProvider provider, String documentPath) {
				filePath = documentPath;
				serviceProvider = provider;
				componentModel = (IComponentModel)provider.GetService(typeof(SComponentModel));
				editorAdaptersFactory = componentModel.GetService<IVsEditorAdaptersFactoryService>();
			}

			public override SemanticModel GetSemanticModel(System.Threading.CancellationToken cancellationToken, out Microsoft.CodeAnalysis.Document document) {
				document = null;
				var workspace = ((IComponentModel)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SComponentModel))).GetService<Microsoft.VisualStudio.LanguageServices.VisualStudioWorkspace>();
				// Only the first document with this path is used; when there is none, the method
				// returns null and leaves document null.
				DocumentId documentId = workspace.CurrentSolution.GetDocumentIdsWithFilePath(filePath).FirstOrDefault();
				if (documentId != null) {
					document = workspace.CurrentSolution.GetDocument(documentId);
					if (document.SupportsSemanticModel) {
						SemanticModel semanticModel;
						// An already computed model is returned only for the two languages named
						// in the string table; for any other language the result is null.
						if (document.TryGetSemanticModel(out semanticModel)) {
							var language = semanticModel.Language;
							if ((language == StringTable.iPSrPc19U8(14322)) || (language == StringTable.iPSrPc19U8(14330))) {
								return semanticModel;
							}
						}
						else {
							// Without a cached model, the call blocks the current thread until
							// computation ends, and this result skips the language check.
							var semanticModelTask = document.GetSemanticModelAsync(cancellationToken);
							semanticModelTask.Wait();
							return semanticModelTask.Result;
						}
					}
				}

				return null;
			}
		}

		private IServiceProvider serviceProvider;
		private IComponentModel componentModel;
		private IVsEditorAdaptersFactoryService editorAdaptersFactory;

		internal SourceCodeInfoProvider(IServiceProvider provider) {
			serviceProvider = provider;
			componentModel = (IComponentModel)provider.GetService(typeof(SComponentModel));
			editorAdaptersFactory = componentModel.GetService<IVsEditorAdaptersFactoryService>();
		}

		internal override SourceCodeInfo GetSourceCodeInfo(CodeFunction codeFunction) {
			var sourceInfo = base.GetSourceCodeInfo(codeFunction);
			if (sourceInfo != null) {
				// Only non-null results get the adapter, which captures the file path at this
				// point.
				sourceInfo.Tag = new SourceCodeInfoProvider.RoslynSourceAdapter(serviceProvider, sourceInfo.FilePath);
			}

			return sourceInfo;
		}
	}
}
