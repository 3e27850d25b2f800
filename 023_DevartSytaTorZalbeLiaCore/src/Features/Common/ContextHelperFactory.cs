using Devart.SytaTor.ZalbeLia.Core.Features.AutoFormat;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo;
using Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo;
using Devart.SytaTor.ZalbeLia.Core.Features.SmartTag;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common {

    public class ContextHelperFactory : IContextHelperFactory {
        protected readonly IIocContainer container;

        public ContextHelperFactory(IIocContainer container) {
            this.container = container;
        }

        /// <summary>
        /// The separate block, pair, occurrence and inner document features get no helper of their
        /// own; the single highlight helper covers them, and Go To Begin/End (its controller names itself SuggestionBox).
        /// The error tooltips read the host's errors.
        /// </summary>
        public virtual ContextDetection.IContextHelper CreateHelper(ZalbeLiaFeature feature, ContextHelperCreationSettings settings) {
            switch (feature) {
                case ZalbeLiaFeature.AutoFormat:
                    return new AutoFromatContextHelper(container);
                case ZalbeLiaFeature.BlockHighlight:
                case ZalbeLiaFeature.SyntaxPairsHighlight:
                case ZalbeLiaFeature.OccurrencesHighlight:
                case ZalbeLiaFeature.InnerDocumentHighlight:
                case ZalbeLiaFeature.ErrorTooltips:
                    return null;
                case ZalbeLiaFeature.SuggestionBox:
                case ZalbeLiaFeature.Highlight:
                    return new HighlightContextHelper(container);
                case ZalbeLiaFeature.MemberList:
                    return new MemberListContextHelper(container, settings.IsSelectionExists);
                case ZalbeLiaFeature.ObjectDescriptionPopup:
                case ZalbeLiaFeature.ObjectDescription:
                case ZalbeLiaFeature.QuickInfo:
                    return new QuickInfoContextHelper(container);
                case ZalbeLiaFeature.ParameterInfo:
                    return container.Resolve<ParameterInfoContextHelper>(container); // the provider's own where its container names one (SQL Server's: EXEC's calls)
                case ZalbeLiaFeature.SmartTag:
                    return new SmartTagContextHelper(container);
            }
            // Features without a case reach here and throw instead of returning null.
            throw new System.InvalidOperationException(string.Format("Cannot create helper for feature: {0}", feature));
        }
    }
}
