/*
 * Base for readers built over a command. It captures the command, the session from command.c() and
 * a column registry (the one passed in, else command.a()), and Dispose2 drops all three references
 * when disposing.
 */
namespace Devart.Data
{
	internal abstract class ProviderReaderBase<TCommand> : DbCommandBase where TCommand : IDataCommand
	{
		internal ProviderReaderBase(TCommand command, IColumnCollection registry = null)
		{
			this.registry = registry == null ? command.a() : registry;
			this.session = command.c();
			this.command = command;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal TCommand Context()
		{
			return this.command;
		}
		[System.Runtime.CompilerServices.SpecialName]
		internal IColumnCollection QueryInfo()
		{
			return this.registry;
		}
		[System.Runtime.CompilerServices.SpecialName]
		internal Session ConnectionInfo()
		{
			return this.session;
		}
		protected override void Dispose2(bool disposing)
		{
			if (disposing)
			{
				this.registry = null;
				this.session = null;
				this.command = default(TCommand);
			}
		}
		private TCommand command;
		private IColumnCollection registry;
		private Session session;
	}
}
