/*
 * Registers a fixed set of named features in the shared service container when the module is
 * registered. Each feature is registered under its string name, with IFeature as both the service
 * and the implementation type.
 */
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    class IocModuleRegistration : IIocModuleRegistration
    {
        #region IIocModuleRegistration Members

        public void Register(IIocContainerBuilder builder)
        {
            // The registrations are made on the container held by ServiceManager.
            var container = ServiceManager.Container;
            // All entries share the same type pair and differ only in the name string, so adding a
            // feature takes one more line with its name.
            container.Register<IFeature, IFeature>("AdvancedFormatting");
            container.Register<IFeature, IFeature>("AdvancedKeywordCompletion");
            container.Register<IFeature, IFeature>("AutoFormat");
            container.Register<IFeature, IFeature>("QuickInfoTableView");
            container.Register<IFeature, IFeature>("QuickInfoDescriptionView");
            container.Register<IFeature, IFeature>("DocumentHistory");
            container.Register<IFeature, IFeature>("CodeSnippets");
            container.Register<IFeature, IFeature>("RelevantKeywordSorting");
            container.Register<IFeature, IFeature>("AliasMapping");
            container.Register<IFeature, IFeature>("IdentifierQuotation");
            container.Register<IFeature, IFeature>("AutoRefreshSuggestionsCache");
            container.Register<IFeature, IFeature>("ConvertExecToScript");
            container.Register<IFeature, IFeature>("InsertSemicolon");
            container.Register<IFeature, IFeature>("DescribingCollations");
            container.Register<IFeature, IFeature>("LinkedServersCompletion");
            container.Register<IFeature, IFeature>("PhraseCompletion");
            container.Register<IFeature, IFeature>("SmartTag");
            container.Register<IFeature, IFeature>("GoToDefinition");
            container.Register<IFeature, IFeature>("RefactorRename");
            container.Register<IFeature, IFeature>("HighlightOccurances");
            container.Register<IFeature, IFeature>("JoinCompletion");
            container.Register<IFeature, IFeature>("AdvancedTreeBuilder");
            container.Register<IFeature, IFeature>("ColumnPicker");
            container.Register<IFeature, IFeature>("SSDTProjects");
            container.Register<IFeature, IFeature>("DocumentOutline");
            container.Register<IFeature, IFeature>("ImportSettings");
        }

        #endregion
    }
}
