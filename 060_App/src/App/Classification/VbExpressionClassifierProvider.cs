/*
 * Supplies the editor with a classifier for buffers of the "VBExpression" content type. MEF fills
 * the two imported services, and GetClassifier passes them, with a newly created VB tokenizer, to
 * a token classifier for the given buffer.
 */
using System.Windows.Forms;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Language.StandardClassification;
using Microsoft.VisualStudio.Utilities;

namespace App.Classification
{
    using Microsoft.VisualStudio.OLE.Interop;

    [Export(typeof(IClassifierProvider))]
    [ContentType("VBExpression")]
    internal sealed class VbExpressionClassifierProvider : IClassifierProvider
    {
        private IClassificationTypeRegistryService classificationTypeRegistry;

        private IStandardClassificationService standardClassificationService;

        /// <summary>
        /// MEF imports through these private properties, which store the services in the backing
        /// fields.
        /// </summary>
        [Import]
        private IClassificationTypeRegistryService ClassificationTypeRegistry
        {
            get { return classificationTypeRegistry; }
            set { classificationTypeRegistry = value; }
        }

        [Import]
        private IStandardClassificationService StandardClassificationService
        {
            get { return standardClassificationService; }
            set { standardClassificationService = value; }
        }

        IClassifier Microsoft.VisualStudio.Text.Classification.IClassifierProvider.GetClassifier(ITextBuffer buffer)
        {
            // A new tokenizer and classifier are built on every call, and the imported services
            // must already be set by composition.
            return new LinqInsight.VisualStudio.Classification.TokenClassifier(buffer, Devart.LinqInsight.ObjectFactory.CreateVBTokenizer(), ClassificationTypeRegistry, StandardClassificationService);
        }
    }
}
