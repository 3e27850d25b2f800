/*
 * Registers the standalone advanced completion page a second time, for the add-in feature, at
 * order 1.
 */
namespace o9CP
{
    using Devart.SytaTor;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell;

    [OptionPage(Id="Advanced", Name="ZalbeLiaAdvancedPage", Resource=typeof(ZalbeLiaSR), Order=1, Feature="ZalbeLiaAddin")]
    internal class AddinAdvancedOptionPage : SqlServerAdvancedOptionPage
    {
    }
}
