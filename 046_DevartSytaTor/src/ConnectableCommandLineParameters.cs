/*
 * Extends the base command-line parameters with the values that a connection-aware generator puts
 * into the command: the data connection, database name, password and the input and output file
 * paths, plus a provider id and a parent window. Each property is a plain field with no checks, so
 * null values pass through to the generator. The generator leaves out file switches and the
 * connection switch when their values are null, but it still writes bare database and password
 * switches.
 */
namespace Devart.SytaTor
{
    using System;

    using System.Windows.Forms;

    public class ConnectableCommandLineParameters : BaseCommandLineParameters
    {
        /// <summary>
        /// When this is null the generator emits no connection switch.
        /// </summary>
        private IDataConnectionSupport mDataConnectionSupport;
        private string mDatabaseName;
        private string mOutputFile;
        private string mInputFile;
        private Guid mProviderId;
        private IWin32Window mParent;
        /// <summary>
        /// Kept as plain text and written into the command line as given.
        /// </summary>
        private string mPassword;

        public IDataConnectionSupport Connection
        {
            get
            {
                return this.mDataConnectionSupport;
            }
            set
            {
                this.mDataConnectionSupport = value;
            }
        }
        public string DatabaseName
        {
            get
            {
                return this.mDatabaseName;
            }
            set
            {
                this.mDatabaseName = value;
            }
        }
        public string OutputFile
        {
            get
            {
                return this.mOutputFile;
            }
            set
            {
                this.mOutputFile = value;
            }
        }
        public string InputFile
        {
            get
            {
                return this.mInputFile;
            }
            set
            {
                this.mInputFile = value;
            }
        }
        public Guid ProviderId
        {
            get
            {
                return this.mProviderId;
            }
            set
            {
                this.mProviderId = value;
            }
        }
        public IWin32Window Parent
        {
            get
            {
                return this.mParent;
            }
            set
            {
                this.mParent = value;
            }
        }
        public string Password
        {
            get
            {
                return this.mPassword;
            }
            set
            {
                this.mPassword = value;
            }
        }
    }
}
