/*
 * Holds the parameters for ConnectableCommandLineGenerator: connection, database name, password
 * and file paths, plus a provider id and a parent window. All members are plain get/set pairs with
 * no validation. The generator's constructor requires this type, so its casts of Parameters to it
 * succeed.
 */
#region Using directives

using System;
using Devart.SytaTor.Interfaces;

#endregion

namespace Devart.SytaTor
{
	public class ConnectableCommandLineParameters : BaseCommandLineParameters
	{
        private IDataConnectionSupport connection;
        public IDataConnectionSupport Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        private string databaseName;
        public string DatabaseName
        {
            get { return databaseName; }
            set { databaseName = value; }
        }

        private string outputFile;
        public string OutputFile
        {
            get { return outputFile; }
            set { outputFile = value; }
        }

        private string inputFile;
        public string InputFile
        {
            get { return inputFile; }
            set { inputFile = value; }
        }

        private Guid providerId;
        public Guid ProviderId
        {
            get { return providerId; }
            set { providerId = value; }
        }

        private System.Windows.Forms.IWin32Window parent;
        public System.Windows.Forms.IWin32Window Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        private string password;
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
    }
}
