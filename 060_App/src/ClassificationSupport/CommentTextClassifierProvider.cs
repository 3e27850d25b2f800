/*
 * Exports through MEF a classifier provider for buffers of the "ExceptionInfo" content type,
 * giving each buffer an ExceptionClassifier built with the imported standard classification
 * service.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Language.StandardClassification;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;

namespace ClassificationSupport
{
  [Export(typeof(IClassifierProvider))]
  [ContentType("ExceptionInfo")]
  internal sealed class CommentTextClassifierProvider : IClassifierProvider
  {
    [Import]
    private IStandardClassificationService classificationService { get; set; }

    #region Implementation of IClassifierProvider

    IClassifier IClassifierProvider.GetClassifier(ITextBuffer textBuffer)
    {
      // GetOrCreateSingletonProperty stores the classifier in the buffer's property bag, so later
      // requests for the same buffer get the first instance back instead of a new one.
      return textBuffer.Properties.GetOrCreateSingletonProperty(() => new ExceptionClassifier(textBuffer, classificationService));
    }

    #endregion
  }
}
