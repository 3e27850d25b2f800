/*
 * Holds the switches every generator reads. They control whether the quoted launcher is written
 * (true by default), whether attributes are split by line feeds instead of spaces, and a
 * password-type flag handed to connection string adaptation.
 */
using Devart.SytaTor.Interfaces;

namespace Devart.SytaTor
{
    public class BaseCommandLineParameters
    {
        private bool needAssemblyName = true;
        public bool NeedAssemblyName
        {
            get { return needAssemblyName; }
            set { needAssemblyName = value; }
        }

        private bool useLineFeedBetweenAttributes;
        public bool UseLineFeedBetweenAttributes
        {
            get { return useLineFeedBetweenAttributes; }
            set { useLineFeedBetweenAttributes = value; }
        }

        private bool includeTypePassword;
        public bool IncludeTypePassword
        {
            get { return includeTypePassword; }
            set { includeTypePassword = value; }
        }
    }
}
