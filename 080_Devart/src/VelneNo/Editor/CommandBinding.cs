/*
 * Holds one key binding: a key, a command delegate, an action delegate with its argument, and
 * integers for priority and order. Only Priority and Order are left to XML serialization. The key,
 * argument and both delegates are marked XmlIgnore, so a stored binding must carry them some other
 * way.
 */
using System.Windows.Forms;
using System.Xml.Serialization;

namespace VelneNo.Editor
{
	internal class CommandBinding
	{
        [XmlIgnore]
		public Keys							Key;
        [XmlIgnore]
		public object						Argument;
        public int							Priority;
		public int							Order;
        [XmlIgnore]
        public ActionDelegate				ActionHandler;
        [XmlIgnore]
        public Command						CommandHandler;

		/// <summary>
		/// Parameterless constructor, which XmlSerializer needs in order to create instances.
		/// </summary>
		public CommandBinding()
		{
		}

		public CommandBinding( Keys aKey, Command aCommandHandler, ActionDelegate aActionHandler, object aArgument, int aPriority, int aOrder )
		{
            Key                  = aKey;
            CommandHandler       = aCommandHandler;
            ActionHandler        = aActionHandler;
            Argument             = aArgument;
			Priority             = aPriority;
			Order                = aOrder;
		}

		/// <summary>
		/// The command handler wins over the action handler. The action form adds the argument in
		/// parentheses, which stay empty if Argument is null.
		/// </summary>
		public override string ToString()
		{
			if( this.CommandHandler != null )
				return this.CommandHandler.Target.GetType().Name + "." + this.CommandHandler.Method.Name;
			
            if ( this.ActionHandler != null )
				return this.ActionHandler.Target.GetType().Name + "." + this.ActionHandler.Method.Name + "(" + this.Argument + ")";

			return base.ToString();		
		}

		/// <summary>
		/// Returns only the method name, with the command handler taking precedence, or an empty
		/// string when neither handler is set.
		/// </summary>
		public string GetMethodName()
		{
			if( this.CommandHandler != null )
				return this.CommandHandler.Method.Name;

			if( this.ActionHandler != null )
				return this.ActionHandler.Method.Name;

			return string.Empty;
		}

		public void SetMethodName( string value )
        {}
	}
}
