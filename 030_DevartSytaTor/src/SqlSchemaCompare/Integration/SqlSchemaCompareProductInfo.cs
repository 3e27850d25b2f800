/*
 * Fills in the schema compare product's links, site codes and restriction message on top of the
 * defaults set by the base ProductInfo.
 */
using System;
using Devart.SytaTor.Integration;

namespace Devart.SytaTor.SqlSchemaCompare.Integration
{
    using System.Globalization;

    internal sealed class SqlSchemaCompareProductInfo : ProductInfo
    {
        public SqlSchemaCompareProductInfo()
        {
            // The base constructor has already run, so ProductName and Version are set when the
            // feedback link uses them; spaces in the name become %20.
            this.SetLinks();

            this.SetSiteCode("sytator/sql/schemacompare");
            // A null target IDE is reported by GetString as an empty string.
            this.SetSiteTargetIde(null);

            this.SetTopProductLink("www.vendor.example/sytator/sql/studio/");

            this.SetLockedFeaturesRestrictionMessage(String.Format(SR.RestrictedFunctionalityMessage,
                    Studio));
            
            // Resolves to HttpDevart followed by "sytator/sql/schemacompare/docs/index.html".
            this.SetDocumentationLink(String.Format("{0}{1}docs/index.html", HttpDevart, SchemaCompareLink));
        }

        private void SetLinks()
        {
            this.SetHomePage(WwwDevart + GetLocalizationSuffix(true) + SchemaCompareLink);
            this.SetOrderLink("www.vendor.example/sytator/sql/schemacompare/ordering.html");
            this.SetForumLink("http://forums.vendor.example/" + GetLocalizationSuffix(true) + "viewforum.php?f=33");
            string link = HttpDevart + GetLocalizationSuffix(true) + "sytator/sql/schemacompare/feedback/?pn={0}&pv={1}&s=2";
            this.SetFeedbackLink(String.Format(link, this.ProductName.Replace(" ", "%20"), this.Version, CultureInfo.InvariantCulture));
            // BuildType is Retail, so GetBuildTypeString adds nothing and the literal namespace is
            // used unchanged.
            this.SetHelpNamespace("Devart.SchemaCompareSqlServer" + GetBuildTypeString(this.BuildType, false));
            this.SetSupport(WwwDevart + GetLocalizationSuffix(true) + "sytator/sql/schemacompare/support.html");
            this.SetBlogLink("http://blog.vendor.example/category/sytator-sqlserver");
        }

        private const string SchemaCompareLink = "sytator/sql/schemacompare/";
    }
}
