/*
 * Adapts routine-call mapping for EXEC statements. When the call leaves out trailing parameters,
 * the rest of the mapping fills them in from their declared default values. If parameters are
 * passed by position, the omitted ones must be exactly the last parameters of the routine.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace ExecRoutines
{
	internal class ExecRoutineCallDescriptor : RoutineCallDescriptor
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		private bool AllParametersNamed()
		{
			// An empty parameter list counts as all named and returns true.
			foreach (ParameterDescriptor parameterDescriptor in base.Parameters)
			{
				if (!parameterDescriptor.IsNamed)
				{
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool MapRestParameters(IList<IDeclaration> allParams, IList<IDeclaration> restParams)
		{
			foreach (IDeclaration declaration in restParams)
			{
				// If any omitted parameter does not support a DefaultValue property, the mapping
				// fails before any parameter is added.
				if (!declaration.Properties.IsPropertySupported("DefaultValue"))
				{
					return false;
				}
			}
			if (!AllParametersNamed())
			{
				// The omitted parameters must be the tail of allParams, in order. For example,
				// with five parameters and two omitted, i=1 must sit at index 4 and i=0 at index
				// 3. This loop is skipped when every parameter is named.
				int lastRestIndex = restParams.Count - 1;
				for (int i = lastRestIndex; i >= 0; i--)
				{
					int paramIndex = allParams.IndexOf(restParams[i]);
					if (paramIndex < 0 || paramIndex != allParams.Count - 1 - (lastRestIndex - i))
					{
						return false;
					}
				}
			}
			foreach (IDeclaration omittedParam in restParams)
			{
				// Each omitted parameter is added with its default value text and its extracted
				// type.
				base.AddParameter(omittedParam.Name, omittedParam.Properties.GetProperty<string>("DefaultValue"), base.ExtractParameterType(omittedParam));
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ExecRoutineCallDescriptor(ISchemaObjectNameConverter nameConverter, TextSpan span)
			: base(nameConverter, span)
		{
		}
	}
}
