/*
 * Describes the CopyDatabase tool window, giving its caption and image, and creates a new bs8 as
 * its control each time one is requested.
 */
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.Shell.UI;

namespace tD
{
    class CopyDatabaseToolWindowInfo : ToolWindowInfo
    {
        public override string Feature => "CopyDatabase";
        public CopyDatabaseToolWindowInfo() : base(mkC.QkM, CommonServicesSR.CopyDatabaseCaption, new Devart.Shell.Drawing.ImageDescriptor(4200))
        {
        }
        public override Devart.Shell.IToolWindowControl CreateToolWindowControl()
        {
            return new bs8();
        }
    }
}
