/*
 * An immutable pair of version text and a parsed System.Version. Both are stored exactly as
 * passed, with no check that they match each other or that either is non-null.
 */
namespace C8g0
{
    using System;

    internal class UpdateVersionInfo
    {
        private readonly string plainText;
        private readonly System.Version version;

        public UpdateVersionInfo(string plainText, System.Version version)
        {
            this.plainText = plainText;
            this.version = version;
        }

        public string PlainText
        {
            get
            {
                return this.plainText;
            }
        }

        public System.Version Version
        {
            get
            {
                return this.version;
            }
        }
    }
}
