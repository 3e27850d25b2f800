/*
 * Extends a key binding with text forms of its target and argument so the binding can be stored
 * and later turned back into live delegates. The setters record a "TypeName.MethodName" path, an
 * argument kind and argument text. ResolveTarget must then be called with the editor host: it
 * finds the matching delegate among the host's command-table fields and parses the argument text
 * into Argument. The getters go the other way, producing those text forms from the current handler
 * and Argument.
 */
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.XPath;
using System.Xml.Serialization;
using VelneNo.Common;
using VelneNo.Editor;

namespace VelneNo.Editor
{
    internal class SerializableCommandBinding : CommandBinding
    {
    	/// <summary>
    	/// Target path in "TypeName.MethodName" form, which ResolveTarget splits at the last dot.
    	/// </summary>
    	private string							method;

		private ArgumentKind					paramType;
		private string							paramString;

		public SerializableCommandBinding( Keys aKey, Command aCommandHandler, ActionDelegate aActionHandler, object aArgument, int aPriority, int aOrder )
		: base( aKey, aCommandHandler, aActionHandler, aArgument, aPriority, aOrder )
		{
		}

		public SerializableCommandBinding() : base() 
        {}

		/// <summary>
		/// Finds the object a short type name refers to. That is the container itself if its
		/// runtime type name matches. Otherwise it is the value of its first public instance
		/// property whose declared type name equals the short name or the short name with "I" in
		/// front, such as "IFoo" for "Foo". Only one level is searched. Returns null for a null
		/// container or no match.
		/// </summary>
		private object SearchInstance( object aContainer, string aShortName )
		{
            if ( aContainer != null )
			{
				if( aContainer.GetType().Name == aShortName )
                    return aContainer;

				PropertyInfo[] properties = aContainer.GetType().GetProperties( BindingFlags.Instance | BindingFlags.Public );
				foreach( PropertyInfo pInfo in properties )
					if( pInfo.PropertyType.Name == aShortName || pInfo.PropertyType.Name == "I" + aShortName )
						return pInfo.GetValue( aContainer, null );
			}
			return null;
		}

        public void ResolveTarget( EditorHost2 root )
		{
            if ( this.method != null && this.method != string.Empty )
			{
                // Both handlers are cleared first, so a path that fails to resolve leaves the
                // binding with no handler rather than a stale one.
                this.CommandHandler = null;
                this.ActionHandler  = null;

                int delimPos = this.method.LastIndexOf( '.' );
                if ( delimPos >= 0 )
                {
                    CommandTable handlers = root.ape().GetCommands();
                    // Only the text before the last dot names the instance. Example: "Foo.Bar"
                    // searches for "Foo" and then looks for a method named "Bar".
                    object instance  = this.SearchInstance( root, this.method.Substring( 0, delimPos ) );
                    if ( instance != null )
                    {
                        string shortName = this.method.Substring( delimPos + 1 );
                        FieldInfo[] fields = handlers.GetType().GetFields( BindingFlags.Instance | BindingFlags.Public );
                        // The first field whose delegate has this exact Target, by reference, and
                        // this method name wins. Command and ActionDelegate fields compete in
                        // field order.
                        foreach( FieldInfo fInfo in fields )
                        {
                            object obj = fInfo.GetValue( handlers );
                            if( obj is Command )
                            {
                                var normal = (Command)obj;
                                if ( normal.Target == instance && normal.Method.Name == shortName )
                                { 
                                    this.CommandHandler = normal;
                                    break;
                                }
                            }
                            else if ( obj is ActionDelegate )
                            {
                                var line = (ActionDelegate)obj;
                                if ( line.Target == instance && line.Method.Name == shortName )
                                { 
                                    this.ActionHandler = line;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // The argument is parsed independently of the target. A kind equal to zero, or empty
            // text, leaves Argument unchanged. int.Parse failures are not caught here.
            if ( this.paramType != 0 && this.paramString != string.Empty )
			{
				switch( this.paramType )
				{
				case ArgumentKind.b:
					base.Argument   = int.Parse( this.paramString );
                    break;
             	case ArgumentKind.c:
					// The text is a decimal character code, matching GetArgumentValue: "65"
					// becomes 'A'.
					base.Argument   = (char)int.Parse( this.paramString );
                    break;
				case ArgumentKind.d:
                    // Case-insensitive match on the enum names. Any other text, for example
                    // "line", falls back to SelectionType.None.
                    if ( string.Compare( this.paramString, SelectionType.Block.ToString(), true ) == 0 )
						base.Argument   = SelectionType.Block;
                    else if ( string.Compare( this.paramString, SelectionType.Stream.ToString(), true ) == 0 )
						base.Argument   = SelectionType.Stream;
					else
						base.Argument   = SelectionType.None;
					break;
				}
			}
		}

		public ArgumentKind GetArgumentKind()
		{
			// An int maps to b, a char to c and a SelectionType to d. Null or any other type maps
			// to ArgumentKind.a.
			return base.Argument is int ? ArgumentKind.b : base.Argument is char ? ArgumentKind.c : base.Argument is SelectionType ? ArgumentKind.d : ArgumentKind.a;
		}

		public void SetArgumentKind( ArgumentKind value )
		{
			this.paramType = value;
		}

		public string GetArgumentValue()
		{
			// A char is written as its numeric code ('A' gives "65") so ResolveTarget can read it
			// back. A null Argument gives an empty string.
			return base.Argument != null ? !( base.Argument is char ) ? base.Argument.ToString() : ( (int)( char )base.Argument ).ToString() : string.Empty;
		}

		public void SetArgumentText( string value )
		{
			this.paramString = value;
		}

		public string GetMethodFullName()
		{
			// Same "Type.Method" form as ToString but without the argument, which is the form
			// ResolveTarget splits.
			return this.CommandHandler != null ? this.CommandHandler.Target.GetType().Name + "." + this.CommandHandler.Method.Name : this.ActionHandler != null ? this.ActionHandler.Target.GetType().Name + "." + this.ActionHandler.Method.Name : string.Empty;
		}

		public void SetTargetPath( string value )
		{
			method   = value;
		}
	}
}
