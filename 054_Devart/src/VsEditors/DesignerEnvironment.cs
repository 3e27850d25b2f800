/*
 * Finds the active designer host in the IDE, adds assembly references to the project behind it,
 * and handles designer windows as they close. AddReference depends on GetDesignerHost, reading the
 * ProjectItem service from the host it returns. GetDesignerHost walks the visible windows of the
 * active document. It takes a window object that is itself a designer host, or queries an HTML
 * window's current tab for a design surface. Unload detaches the window-closing handler and drops
 * both event references.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing;

using EnvDTE;
using VSLangProj;

using Microsoft.VisualStudio.OLE.Interop;

using VsWebSite;

using Devart.DataAccess;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Properties;
using Devart.Shell.Text;
using Devart.Shell.Utils;
using Devart.Shell.Vs;
using Devart.Shell.Vs.Properties;
using Devart.Shell.Vs.Utils;
using SR=Devart.SytaTor.SR;
using Devart.XControls.v12.Editors;
using Point=System.Drawing.Point;
using Size=System.Drawing.Size;
using Devart.SytaTor.UI;
using Devart.Shell.Vs.Designer.Editors;

namespace VsEditors
{
	internal class DesignerEnvironment : ar
	{
		_DTE dte;
		WindowEvents windowEvents;
		_dispWindowEvents_WindowClosingEventHandler windowClosingHandler;
		/// <summary>
		/// Passed as both the service and the interface identifier to QueryService in
		/// GetDesignerHost.
		/// </summary>
		static readonly Guid designerServiceGuid = new Guid( "7494682A-37A0-11D2-A273-00C04F8EF4FF" );

		public override void Unload()
		{
			if( windowEvents != null ) windowEvents.WindowClosing -= windowClosingHandler;
			windowEvents = null;
			windowClosingHandler = null;
		}

		/// <summary>
		/// Returns true once a reference is added. The project object is tried first as a
		/// VSProject, using the simple name, and then as a VSWebSite, adding from the GAC with the
		/// full name. If neither cast fits, or there is no host, project item or project, it
		/// returns false.
		/// </summary>
		public override bool AddReference( Assembly assemblyName )
		{
			IDesignerHost designerHost = GetDesignerHost();
			if( designerHost == null )
				return false;
			ProjectItem projectItem = ( ProjectItem )designerHost.GetService( typeof( ProjectItem ) );
			if( projectItem == null )
				return false;
			object project = projectItem.ContainingProject.Object;
			if( project != null )
			{
				try
				{
					string name = assemblyName.FullName;
					// Keeps the text before the first comma, so "System.Data, Version=…,
					// Culture=neutral" becomes "System.Data".
					name = name.Substring( 0, name.IndexOf( "," ) );
					(( VSProject )project).References.Add( name );
					return true;
				}
				catch( InvalidCastException )
				{
					try
					{
						(( VSWebSite )project).References.AddFromGAC( assemblyName.FullName );
						return true;
					}
					catch( InvalidCastException )
					{ }
				}
			}
			return false;
		}

		public override IDesignerHost GetDesignerHost()
		{
			// Returns null when dte is unset; any exception while walking the windows is traced
			// and also gives null.
			if( dte == null )
				return null;
			try
			{
				Document document = dte.ActiveDocument;
				if( document != null )
				{
					foreach( Window window in document.Windows )
					{
						// Only visible windows are checked, and the first one that yields a host
						// wins.
						if( window.Visible )
						{
							if( window.Object is IDesignerHost )
							{
								return window.Object as IDesignerHost;
							}
							if( window.Object is HTMLWindow )
							{
								object tabObject = null;
								try
								{
									tabObject = (( HTMLWindow )window.Object).CurrentTabObject;
								}
								catch ( Exception tabEx )
								{
									Tracer.WriteException(tabEx);
								}
								if( tabObject != null )
								{
									Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider = tabObject as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
									if( serviceProvider != null )
									{
										Guid serviceGuid = designerServiceGuid;
										Guid interfaceGuid = designerServiceGuid;
										IntPtr result;
										// The returned pointer carries a reference, which is
										// released right after being wrapped, since the managed
										// wrapper holds its own.
										serviceProvider.QueryService( ref serviceGuid, ref interfaceGuid, out result );
										if( result != IntPtr.Zero )
										{
											tabObject = Marshal.GetObjectForIUnknown( result );
											Marshal.Release( result );
											// If the service object is not a DesignSurface, the
											// search stops with null rather than trying later
											// windows.
											DesignSurface designSurface = tabObject as DesignSurface;
											if( designSurface == null )
												return null;
											return designSurface.ComponentContainer as IDesignerHost;
										}
									}
								}
							}
						}
					}
				}
			}
			catch( Exception ex )
			{
				Tracer.WriteException( ex );
			}
			return null;
		}

		/// <summary>
		/// Finds the tracked entry whose object is the closing window's object, passes that object
		/// to cEk in DesignerEventArgs, and removes the entry. The break right after Remove stops
		/// the loop before the enumerator moves on.
		/// </summary>
		void OnWindowClosing( Window window )
		{
			foreach( m8 mc in pEt )
			{
				if( object.ReferenceEquals( mc.YEe(), window.Object ) )
				{
					cEk( new DesignerEventArgs( mc.YEe() ) );
					pEt.Remove( mc );
					break;
				}
			}
		}
	}
}
