/*
 * Adds connection-related attributes to the base generator: connection, database, password,
 * outputfile and inputfile. Names are matched by exact, case-sensitive string. Any other name,
 * including the base's control names, writes nothing. Before the connection string is quoted into
 * the command line, it passes through a helper resolved from its provider's container, so each
 * provider can rewrite it.
 */
using System.Text;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.Resources;
using Devart.Shell;

namespace Devart.SytaTor
{
    public class ConnectableCommandLineGenerator : BaseCommandLineGenerator
    {
        private IIocContainer container;

        public ConnectableCommandLineGenerator(IIocContainer container, ConnectableCommandLineParameters parameters)
            : base(parameters)
        {
            this.container = container;
        }

        protected override void AppendAttributeText(StringBuilder sb, string attributeName)
        {
            switch (attributeName)
            {
                case "connection":
                    appendConnectionAttribute(sb);
                    break;
                case "database":
                    // A null or empty database name writes a bare /database flag.
                    AppendFormatedAttributeText(sb, attributeName, (Parameters as ConnectableCommandLineParameters).DatabaseName);
                    break;
                case "password":
                    // The password is written as given, unquoted.
                    AppendFormatedAttributeText(sb, attributeName, (Parameters as ConnectableCommandLineParameters).Password);
                    break;
                case "outputfile":
                    AppendFileAttributeText(sb, attributeName, false);
                    break;
                case "inputfile":
                    AppendFileAttributeText(sb, attributeName, false);
                    break;
            }
        }
        /// <summary>
        /// Supplies the raw paths used by AppendFileAttributeText. Other names fall through to the
        /// base, which throws.
        /// </summary>
        protected override string GetFileAttributeValue(string optionName)
        {
            switch (optionName)
            {
                case "outputfile":
                    return (Parameters as ConnectableCommandLineParameters).OutputFile;
                case "inputfile":
                    return (Parameters as ConnectableCommandLineParameters).InputFile;
            }
            return base.GetFileAttributeValue(optionName);
        }

        private void appendConnectionAttribute(StringBuilder c)
        {
            ConnectableCommandLineParameters parameters = Parameters as ConnectableCommandLineParameters;
            // With no connection, nothing is written, not even a bare flag.
            if (null == parameters.Connection)
                return;

            // The helper comes from the container for the connection's provider, not from the
            // container given to the constructor.
            IIocContainer container = ServiceManager.GetContainer(parameters.Connection.Provider);
            ConnectableCommandLineHelper helper = container.Resolve<ConnectableCommandLineHelper>();
            string connectionString = helper.AdaptConnectionString(parameters.Connection.ConnectionString,
                parameters.DatabaseName, parameters.IncludeTypePassword);

            AppendFormatedAttributeText(c, "connection", connectionString, true);
        }
    }
}
