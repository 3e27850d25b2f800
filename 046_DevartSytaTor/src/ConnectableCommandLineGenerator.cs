/*
 * Adds connection-related switches to the base command-line generator. It recognises the names
 * connection, database, password, outputfile and inputfile by exact, case-sensitive match and
 * ignores every other name. Values come from a ConnectableCommandLineParameters object, and the
 * connection string is adapted by a helper resolved from the container for the connection's
 * provider.
 */
namespace Devart.SytaTor
{
    using System.Text;
    using Devart.Shell;

    public class ConnectableCommandLineGenerator : BaseCommandLineGenerator
    {
        private IIocContainer connectionContainer;
        public ConnectableCommandLineGenerator(IIocContainer container, ConnectableCommandLineParameters parameters) : base(parameters)
        {
            this.connectionContainer = container;
        }
        
        protected override void AppendAttributeText(StringBuilder sb, string attributeName)
        {
            switch (attributeName)
            {
                case "connection":
                    GenerateConnectionSetupText(sb);
                    break;
                case "database":
                    // Database and password are written unquoted; a null or empty value leaves a
                    // bare switch.
                    AppendFormatedAttributeText(sb, attributeName, (Parameters as ConnectableCommandLineParameters).DatabaseName);
                    break;
                case "password":
                    AppendFormatedAttributeText(sb, attributeName, (Parameters as ConnectableCommandLineParameters).Password);
                    break;
                case "outputfile":
                    AppendFileAttributeText(sb, attributeName);
                    break;
                case "inputfile":
                    AppendFileAttributeText(sb, attributeName);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Names other than the two file options fall through to the base version, which throws
        /// NotSupportedException.
        /// </summary>
        protected override string GetFileAttributeValue(string optionName)
        {
            switch (optionName)
            {
                case "outputfile":
                    return (Parameters as ConnectableCommandLineParameters).OutputFile;
                case "inputfile":
                    return (Parameters as ConnectableCommandLineParameters).InputFile;
                default:
                    return base.GetFileAttributeValue(optionName);
            }
        }

        private void GenerateConnectionSetupText(StringBuilder sb)
        {
            ConnectableCommandLineParameters connCommandLineParams = Parameters as ConnectableCommandLineParameters;            
            // Without a connection no connection switch is written at all, not even an empty one.
            if (connCommandLineParams.Connection != null)
            {
                IIocContainer container = ServiceManager.GetContainer(connCommandLineParams.Connection.Provider);
                // The helper comes from the provider's own container, so a provider can register a
                // subclass that rewrites the string; the base helper returns it unchanged. The
                // result is always quoted.
                ConnectableCommandLineHelper helper = container.Resolve<ConnectableCommandLineHelper>();
                string getConnectionString = helper.AdaptConnectionString(connCommandLineParams.Connection.ConnectionString,
                    connCommandLineParams.DatabaseName, connCommandLineParams.IncludeTypePassword);
                AppendFormatedAttributeText(sb, "connection", getConnectionString,true);
            }
        }
    }
}
