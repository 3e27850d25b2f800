/*
 * A SelectColumnContext that, right after base construction, sets its AllowedSmartTag property to
 * 1 and its AllowCheckColumns property to true.
 */
using Devart.SytaTor.ZalbeLia.Core.Contexts;
namespace App.SmartTagSelect
{
    using Devart.SytaTor;
    using Devart.SytaTor.ZalbeLia;

    internal class SmartTagSelectColumnContext : SelectColumnContext
    {
        public SmartTagSelectColumnContext(string name) : base(name)
        {
            this.SetProperty("AllowedSmartTag", 1);
            this.SetProperty("AllowCheckColumns", true);
        }
    }
}
