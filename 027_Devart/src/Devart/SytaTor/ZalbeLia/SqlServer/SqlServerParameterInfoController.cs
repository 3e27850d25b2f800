/*
 * Parameter-info controller for SQL Server. It supplies the SQL Server context helper and adds an
 * auto-show rule for the space character.
 */
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    internal class SqlServerParameterInfoController : ParameterInfoController
    {
        #region Constructors

        public SqlServerParameterInfoController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager assistant, LayoutManager layoutManager)
            : base(container, host, environment, assistant, layoutManager)
        {
        }

        #endregion

        #region Methods

        protected override IContextHelper CreateContextHelper()
        {
            return new SqlServerParameterInfoContextHelper(this, this.NameConverter);
        }

        protected override void DoAutoShow(char character)
        {
            // A typed space asks the host manager to update the context at the current position
            // before the base auto-show runs. Without this, typing "EXEC p " and a space would not
            // prompt a refresh.
            if (character == ' ')
                this.hostManager.StartUpdateContext(this, this.ContextPosition);

            base.DoAutoShow(character);
        }

        #endregion
    }
}
