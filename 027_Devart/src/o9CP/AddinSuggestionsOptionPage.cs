/*
 * Registers the standalone suggestions completion page a second time, for the add-in feature, at
 * order 4.
 */
namespace o9CP
{
    using Devart.SytaTor;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell;

    [OptionPage(Id="Suggestions", Name="ZalbeLiaSuggestionsPage", Resource=typeof(ZalbeLiaSR), Order=4, Feature="ZalbeLiaAddin")]
    internal class AddinSuggestionsOptionPage : SqlServerSuggestionsOptionPage
    {
    }
}
