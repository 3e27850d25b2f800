using System;
using System.Globalization;
using Devart.Shell;

namespace ProductDetails
{
    internal sealed class ProductInfo : ProductInfoBase
    {
        #region Constructors

        public ProductInfo()
        {
            // URLs built with GetLanguagePath are composed here, before SetLanguagePath(null) runs
            // further down.
            AddHelpOn("www.vendor.example/" + GetLanguagePath(true) + "sytator/sql/search");
            AddOrderOn("www.vendor.example/sytator/sql/search/ordering.html");
            AddForumSupport("http://forums.vendor.example/viewforum.php?f=33");
            AddBlogOn("http://blog.vendor.example/category/sytator-sqlserver");

            string productName = GetProductName();
            CurrentBuildType = "Standard";
            string formatStr = "http://vendor.example/" + GetLanguagePath(true) + "sytator/sql/search/feedback/?pn={0}&pv={1}&s=2";
            // Spaces in the product name become %20 for the query string, so "SQL Search" is sent
            // as "SQL%20Search".
            SetFeedbackUrl(string.Format(formatStr, productName.Replace(" ", "%20"), this.Version, CultureInfo.InvariantCulture));
            AddUserVoiceSupport("http://feedback.vendor.example/");
            // The product key is "Devart.SqlSearch" followed by the build name that GetBuildName
            // derives from BuildType.
            AddDsoProductKey(string.Concat("Devart.SqlSearch", GetBuildName(this.BuildType, false)));
            AddSupportOn("www.vendor.example/" + GetLanguagePath(true) + "sytator/sql/search/support.html");
            AddDocumentation("http://vendor.example/sytator/sql/search/docs/index.html");
            AddProductWebSite("http://vendor.example/" + GetLanguagePath(true) + "sytator/sql/");
            AddGetMoreProducts("http://vendor.example/" + GetLanguagePath(true) + "sytator/sql/search/editions.html");
            SetUpdaterProductKey("sytator/sql/search");
            SetLanguagePath(null);
            // The title comes through the overridden GetString below.
            AddTitle(GetString(ProductInfoString.TitleShort));
        }

        #endregion

        #region Overriden Members
        public override string GetString(ProductInfoString str)
        {
            if (str == ProductInfoString.Copyright)
                return string.Format(ServiceManager.Shell.LocaleInfo, Devart.Shell.StringsRes.DevartCopyrightFormat, "2016");
            return base.GetString(str);
        }
        #endregion
    }
}
