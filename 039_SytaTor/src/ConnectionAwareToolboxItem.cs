/*
 * Base toolbox item for components that carry a database connection. A subclass's
 * CreateComponentsCore sets createdComponent, then calls AddDevartReferences to add the
 * component's assembly and its companion Data assembly as references through IFormDesignerService.
 * It can then call BindConnection, so the new component shares an equal connection already on the
 * design surface instead of bringing its own. dataConnectionSupport, given at construction,
 * supplies the factory, connection string and login comparison used along the way.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;

using System.ComponentModel.Design;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.Utils;
using System.Reflection;
using Devart.Shell;
using Devart.Shell.Utils;


internal class ConnectionAwareToolboxItem: ToolboxItem
{
	protected object createdComponent;
	protected IDataConnectionSupport dataConnectionSupport;
	
	public ConnectionAwareToolboxItem(IDataConnectionSupport connectable)
	{
		this.dataConnectionSupport = connectable;
	}

	/// <summary>
	/// Load reference to assembly with component.
	/// </summary>
	protected bool AddDevartReferences()
	{
		// createdComponent must be set before this call; the callers check it for null first.
		Assembly assembly = createdComponent.GetType().Assembly;

		// load dependent assemblies - reference to Devart.SytaTor.XXX.dll
		// do it allways as dependencies may be changed
		IFormDesignerService formDesignerService = Devart.Shell.ServiceManager.GetService<IFormDesignerService>();
		bool result = formDesignerService.AddReference(assembly);
		if (!result)
			return false;

		// Only the first prefix that matches the component's assembly name is processed; the loop
		// breaks after it whether or not a companion assembly is found.
		string[] provider_kinds = { "Devart.", "JallaRel." };

		// load dependent assembly
		for (int i = 0; i < provider_kinds.Length; i++)
		{
			if (assembly.FullName.StartsWith(provider_kinds[i], StringComparison.OrdinalIgnoreCase))
			{
				string aFullName = null;
				AssemblyName[] referencedAssemblies = assembly.GetReferencedAssemblies();
				foreach (AssemblyName an in referencedAssemblies)
				{
					// Looks for a reference named prefix + "Data,", e.g. a component assembly
					// starting with "Devart." that references "Devart.Data, Version=...". The
					// comma keeps longer names such as "Devart.Data.X" from matching.
					if (an.FullName.ToLower().StartsWith(provider_kinds[i] + "Data,", StringComparison.OrdinalIgnoreCase))
					{
						aFullName = an.FullName;
						break;
					}
				}
				if (string.IsNullOrEmpty(aFullName))
					break;

				assembly = null;
				Assembly[] currentAssemblies = AppDomain.CurrentDomain.GetAssemblies();
				foreach (Assembly a in currentAssemblies)
				{
					// The companion is used only if an assembly with exactly that full name is
					// already loaded in the current AppDomain; nothing is loaded here.
					if (string.Compare(a.FullName, aFullName) == 0)
					{
						assembly = a;
						break;
					}
				}

				if (assembly == null)
					break;

                // The result of this second AddReference is not checked; the method's return value
                // reflects only the first call.
                Devart.Shell.ServiceManager.GetService<IFormDesignerService>().AddReference(assembly);
				break;
			}
		}

		return result;
	}

	protected void BindConnection(IDesignerHost host, object component)
	{
		if (component != null)
		{
			IDbConnection connection = null;
			PropertyInfo conPI = null;
			if (component is IDbCommand)
				connection = ((IDbCommand)component).Connection;
			else
			{
				// Components that are not commands are probed by reflection for a property named
				// Connection; if it exists, its value is cast to IDbConnection.
				conPI = component.GetType().GetProperty("Connection");
				if (conPI != null)
					connection = (IDbConnection)conPI.GetValue(component, null);
			}

			if (connection != null)
			{
				IDbConnection conComp = null;
				Type conType = connection.GetType();

				AdoNetProviderSupport AdoNetProviderSupport =
						(AdoNetProviderSupport)((IFactory)dataConnectionSupport.Factory).CreateObject("DirectSupport");
				// A connection counts as direct when its type's full name starts with the
				// DirectSupport object's NamespascePrefix. An empty or blank prefix makes every
				// connection non-direct.
				bool isDirect = (!string.IsNullOrWhiteSpace(AdoNetProviderSupport.NamespascePrefix) &&
								(conType.FullName.IndexOf(AdoNetProviderSupport.NamespascePrefix) == 0));
				
				foreach (IComponent comp in host.Container.Components)
				{
					if (comp.GetType() == conType)
                    {
						conComp = (IDbConnection)comp;
						if (isDirect)
						{
							// Direct connections match when dataConnectionSupport judges the
							// candidate's login equivalent; other connections need an identical
							// connection string.
							if (dataConnectionSupport.LoginEquivalentTo(conComp.ConnectionString))
								break;
						}
						else
						{
							if (conComp.ConnectionString == connection.ConnectionString)
								break;
						}

						// Reset here, so after the loop conComp is non-null only when a break
						// found a match.
						conComp = null;
					}
				}

				// With no match, the component keeps its own connection and that connection is
				// added to the container; otherwise the component is repointed at the existing
				// connection.
				if (conComp == null)
					host.Container.Add((IComponent)connection);
				else
				{
					if (component is IDbCommand)
						((IDbCommand)component).Connection = conComp;
					else
						conPI.SetValue(component, conComp, null);
				}
			}
		}
	}

}
