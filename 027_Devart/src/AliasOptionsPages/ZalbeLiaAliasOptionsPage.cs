/*
 * Declares an alias options page that its attributes place in the Completion category as Id
 * "Alias", with order 20 and feature "AliasMappingPageStudio".
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace AliasOptionsPages
{
    [Devart.SytaTor.Common.SqlServer.CompletionOptionPageCategory]
    [Devart.Shell.OptionPage(
            Id = "Alias",
            Category = "Completion",
            Name = "ZalbeLiaAliasPage",
            Resource = typeof(ZalbeLiaSR),
            Order = 20,
            Feature = "AliasMappingPageStudio")]
    internal class ZalbeLiaAliasOptionsPage : AliasOptionsPage
    {
        /// <summary>
        /// Passes fixed arguments to the base, so every instance is configured the same way.
        /// </summary>
        public ZalbeLiaAliasOptionsPage()
            : base("ZalbeLiaSqlServer", false)
        { }
    }
}
