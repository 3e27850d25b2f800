/*
 * Builds per-feature context updates and view models for the editor's assistance features.
 * FillContexts groups request entries by position, text-cut mode and feature, then runs one
 * ContextUpdater pass per group. Afterwards it turns every grouped entry into a
 * ContextUpdateResult, taking the view model from the per-feature provider resolved in the
 * constructor. Cancellation is checked for each request entry and each result, so a cancelled
 * request throws OperationCanceledException instead of returning a partial list.
 */
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.Internal;
using Devart.Shell;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common
{
    /// <summary>
    /// Provides ViewModel for the ZalbeLia controller.
    /// </summary>
    public sealed class ZalbeLiaControllersViewModelProvider
    {
        private readonly IIocContainer container;
        private readonly IZalbeLiaWindowHost host;
        private readonly IZalbeLiaEnvironmentDescriptor environment;
        private readonly IContextHelperFactory helperFactory;

        /// <summary>
        /// Filled once per instance with providers resolved by name. SuggestionBox maps to the
        /// begin/end navigation provider. Features with no entry here, such as CodeSnippets, get a
        /// null view model.
        /// </summary>
        private readonly Dictionary<ZalbeLiaFeature, IZalbeLiaViewModelProvider> providers;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZalbeLiaControllersViewModelProvider"/> class.
        /// </summary>
        public ZalbeLiaControllersViewModelProvider(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment)
        {
            this.container = container;
            this.host = host;
            this.environment = environment;
            helperFactory = container.Resolve<IContextHelperFactory>();

            providers = new Dictionary<ZalbeLiaFeature, IZalbeLiaViewModelProvider>
            {
                { ZalbeLiaFeature.SmartTag, container.Resolve<IZalbeLiaViewModelProvider>("SmartTagViewModelProvider", environment, host.Lines) },
                { ZalbeLiaFeature.Navigation, container.Resolve<IZalbeLiaViewModelProvider>("NavigationViewModelProvider", environment) },
                { ZalbeLiaFeature.ParameterInfo, container.Resolve<IZalbeLiaViewModelProvider>("ParameterInfoViewModelProvider", environment) },
                { ZalbeLiaFeature.MemberList, container.Resolve<IZalbeLiaViewModelProvider>("MemberListViewModelProvider", environment) },
                { ZalbeLiaFeature.QuickInfo, container.Resolve<IZalbeLiaViewModelProvider>("QuickInfoViewModelProvider", environment) },
                { ZalbeLiaFeature.Highlight, container.Resolve<IZalbeLiaViewModelProvider>("HighlightViewModelProvider", environment, host.EditorSource) },
                { ZalbeLiaFeature.AutoFormat, container.Resolve<IZalbeLiaViewModelProvider>("AutoFormatViewModelProvider", host.EditorSource) },
                { ZalbeLiaFeature.SuggestionBox, container.Resolve<IZalbeLiaViewModelProvider>("NavigateToBeginEndViewModelProvider", host.EditorSource, host.Lines) }, // Go To Begin/End's controller
            };
        }

        /// <summary>
        /// Fills the contexts.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Enumerable of <see cref="ContextUpdateResult"/>.</returns>
        public IEnumerable<ContextUpdateResult> FillContexts(UpdatingContextsRequest request)
        {
            // Entries whose ContextRequest keys compare equal share one list and therefore one
            // UpdateContexts call.
            var helpersCache = new Dictionary<ContextRequest, List<ContextProcessData>>();

            foreach (ContextRequestData data in request.Data)
            {
                request.CancellationToken.ThrowIfCancellationRequested();

                // Code snippet entries are dropped here and produce no result at all.
                if (data.Feature == ZalbeLiaFeature.CodeSnippets)
                {
                    continue;
                }

                // Entries whose feature and settings yield no helper are skipped and are absent
                // from the output.
                IContextHelper helper = helperFactory.CreateHelper(data.Feature, request.Settings);
                if (helper == null)
                {
                    continue;
                }

                // The second key part is the negation of NeedCutTextToPosition. Helpers that need
                // text cut at the caret and those that don't are grouped apart even at the same
                // position.
                var cacheKey = new ContextRequest(data.AbsolutePosition, !helper.NeedCutTextToPosition, data.Feature);
                List<ContextProcessData> helperData;
                if (!helpersCache.TryGetValue(cacheKey, out helperData))
                {
                    helpersCache[cacheKey] = helperData = new List<ContextProcessData>();
                }

                helperData.Add(new ContextProcessData(data, helper));
            }

            // One updater, carrying the request's cancellation token, is shared across all groups.
            var processor = new ContextUpdater(container, host, environment, request.CancellationToken);
            foreach (KeyValuePair<ContextRequest, List<ContextProcessData>> pair in helpersCache)
            {
                // This must finish before results are built, because CreateUpdateResult reads
                // Context and Status from these same entries.
                processor.UpdateContexts(pair.Value, pair.Key);
            }

            var result = new List<ContextUpdateResult>();
            // Results come out in the dictionary's group order, which is not necessarily the order
            // of request.Data.
            foreach (List<ContextProcessData> data in helpersCache.Values)
            {
                foreach (ContextProcessData processData in data)
                {
                    request.CancellationToken.ThrowIfCancellationRequested();
                    result.Add(CreateUpdateResult(processData));
                }
            }

            return result;
        }

        private ContextUpdateResult CreateUpdateResult(ContextProcessData data)
        {
            object viewModel = null;
            IZalbeLiaViewModelProvider viewModelProvider;

            // A view model is produced only when the update left a context and the feature has a
            // registered provider.
            if (data.Context != null && providers.TryGetValue(data.Request.Feature, out viewModelProvider))
            {
                viewModel = viewModelProvider.GetViewModel(data);
            }

            // A missing helper or context counts as updated. Otherwise the helper decides by
            // comparing the new syntax and code contexts with the entry's status.
            bool isUpdated = data.Helper == null || data.Context == null ||
                data.Helper.IsContextChanged(data.Context.SyntaxContext, data.Context.CodeContext, data.Status);

            return new ContextUpdateResult(data.Context, viewModel, data.Request.Feature, isUpdated);
        }
    }
}
