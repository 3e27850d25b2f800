/*
 * Holds the layout switches the generator reads: whether the quoted launcher path leads the
 * command, whether switches are split by line breaks, and a password flag passed to
 * connection-string adapters.
 */
using System.Windows.Forms;

namespace Devart.SytaTor
{
    public class BaseCommandLineParameters
    {
        /// <summary>
        /// Starts as true, so the launcher path is emitted unless a caller turns it off.
        /// </summary>
        private bool mNeedAssemblyName = true;
        private bool mUseLineFeedBetweenAttributes;
        private bool mIncludeTypePassword;

        public bool NeedAssemblyName
        {
            get
            {
                return mNeedAssemblyName;
            }
            set
            {
                mNeedAssemblyName = value;
            }
        }
        public bool UseLineFeedBetweenAttributes
        {
            get
            {
                return mUseLineFeedBetweenAttributes;
            }
            set
            {
                mUseLineFeedBetweenAttributes = value;
            }
        }
        public bool IncludeTypePassword
        {
            get
            {
                return mIncludeTypePassword;
            }
            set
            {
                mIncludeTypePassword = value;
            }
        }
    }
}
