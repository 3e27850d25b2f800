using System;
using System.Linq;
using Mono.Cecil;
using ICSharpCode.Decompiler;
using ICSharpCode.Decompiler.Ast;
using System.Threading;
using Mono.Cecil.Pdb;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;
using System.IO;
using Devart.LinqInsight;
using ICSharpCode.NRefactory.CSharp;

namespace MethodLocator
{
	internal sealed class MethodDecompiler

	{
		internal MethodDecompiler(SourceCodeInfo sci)
		{
			this.info = sci;
		}

		MethodDefinition mehodDef;

		TypeDefinition typeDef;
		AssemblyDefinition assemblyDef;

		MethodSymbols methodSymbol;
		SourceCodeInfo info;

		internal MethodDefinition GetMethod()
		{
			return this.mehodDef;
		}

		internal TypeDefinition GetDeclaringType()
		{
			return this.typeDef;
		}

		internal AssemblyDefinition GetAssembly()
		{
			return this.assemblyDef;
		}

		internal MethodSymbols GetSymbols()
		{
			return this.methodSymbol;
		}

		internal SyntaxTree Decompile()
		{

			string dllPath = info.AssemblyLocation;

			AssemblyLoader resolver = new AssemblyLoader(Path.GetDirectoryName(info.AssemblyLocation));

			AssemblyDefinition assembly = resolver.GetAssemblyDefinition(dllPath);

			this.mehodDef = FindMethodDef(assembly.MainModule);
			// Null means no type matched TypeFullName, or the first matching type had no method
			// with the requested signature.
			if (this.mehodDef == null)
				throw new InvalidOperationException(String.Format("Unable to locate method {0} in module {1}.", info.MethodName, assembly.FullName));

			this.typeDef = this.mehodDef.DeclaringType;
			this.assemblyDef = this.mehodDef.DeclaringType.Module.Assembly;


			if (AssemblyLoader.IsAssemblyInMemory(info.AssemblyLocation))
				this.methodSymbol = ReadMethodSymbols(this.mehodDef);

			return ReadMethodAST(this.mehodDef);
		}
		/// <summary>
		/// Reads symbols from the PDB beside the assembly (for example bin\Lib.dll gives
		/// bin\Lib.pdb) into the module, then fills a MethodSymbols keyed by the cached method's
		/// metadata token.
		/// </summary>
		private MethodSymbols ReadMethodSymbols(MethodDefinition m_def)
		{
			PdbReaderProvider rp = new PdbReaderProvider();

			MethodSymbols mSymbols;
			using (ISymbolReader reader = rp.GetSymbolReader(this.mehodDef.Module, Path.ChangeExtension(info.AssemblyLocation, "pdb")))
			{
				this.mehodDef.Module.ReadSymbols(reader);
				MethodDefinition triggerMethod = this.mehodDef;
				mSymbols = new MethodSymbols(triggerMethod.MetadataToken);
				reader.Read(mSymbols);
			}
			return mSymbols;
		}

		private SyntaxTree ReadMethodAST(MethodDefinition m_def)
		{
            DecompilerSettings settings = new DecompilerSettings();
			settings.UsingDeclarations = false;

            ModuleDefinition moduleDef = m_def.DeclaringType.Module;

            var transformAbortCancellationToken = new CancellationToken ();
            AstBuilder ab = new AstBuilder(new DecompilerContext(moduleDef) { CancellationToken = transformAbortCancellationToken, CurrentType = m_def.DeclaringType, Settings = settings});

            ab.AddMethod(m_def);

            ab.RunTransformations();

			return ab.SyntaxTree;

		}

		private MethodDefinition FindMethodDef(ModuleDefinition m_def)
		{
			bool bTypeFounded = false;

            MethodDefinition mDef = FindMethodDef(m_def.Types, ref bTypeFounded);

			return mDef;
		}

        /// <summary>
        /// Searches depth-first over types and their nested types. On the first type whose
        /// reflection name equals TypeFullName, the flag is set and the search ends, returning that
        /// type's match or null. The flag is passed by ref so that outer levels stop too rather
        /// than trying later siblings.
        /// </summary>
        private MethodDefinition FindMethodDef(Collection<TypeDefinition> types, ref bool bTypeFounded)
        {
            foreach (TypeDefinition t_def in types)
            {
                MethodDefinition mDef = null;

                if (info.TypeFullName == TypeKindHelpers.ParseReflectionName(t_def))
                {
                    int cntParams = 0;
                    if (info.MethodParameters != null)
                        cntParams = info.MethodParameters.Count;

                    foreach (MethodDefinition m in t_def.Methods)
                    {
                        // A candidate needs the requested name, or must be a constructor when one
                        // was asked for, and it needs the same parameter count; a null parameter
                        // list counts as zero.
                        bool bMethodFounded = ((m.IsConstructor && info.IsConstructor) || m.Name == info.MethodName) && m.Parameters.Count == cntParams;

                        if (bMethodFounded && cntParams > 0)
                        {
                            for (int i = 0; i < cntParams && bMethodFounded; ++i)
                            {
                                MethodParameter param = info.MethodParameters[i];
                                Mono.Cecil.ParameterDefinition mparam = m.Parameters[i];

                                bMethodFounded = param.IsOut == mparam.IsOut && param.IsIn == mparam.IsIn && param.IsOptional == mparam.IsOptional;
                                // Ref means by-reference but not out: ref int gives IsByReference
                                // true and IsOut false, so IsRef must be true, while out int needs
                                // IsRef false.
                                bMethodFounded = bMethodFounded && param.IsRef == (!mparam.IsOut && mparam.ParameterType.IsByReference);
                                bMethodFounded = bMethodFounded && param.IsParams == FindParamsByRef(mparam);
                                bMethodFounded = bMethodFounded && param.Name == mparam.Name && param.TypeFullName == TypeKindHelpers.ParseReflectionName(mparam.ParameterType);
    }
                        }

                        if (bMethodFounded)
                        {
                            mDef = m;
						break;
					}
                }

                    bTypeFounded = true;
}
                else
                {
                    if (t_def.HasNestedTypes)
                    {
                        mDef = FindMethodDef(t_def.NestedTypes, ref bTypeFounded);
                    }
                }

                if ((mDef != null) || bTypeFounded)
                {
                    return mDef;
                }
            }

            return null;
        }

		/// <summary>
		/// True only for an array parameter that carries System.ParamArrayAttribute, which is the
		/// metadata form of params.
		/// </summary>
		private static bool FindParamsByRef(Mono.Cecil.ParameterDefinition p)
		{
			if (p.HasCustomAttributes && p.ParameterType.IsArray)
			{
				return p.CustomAttributes.Any(x => x.AttributeType.FullName == "System.ParamArrayAttribute");
			}
			return false;
		}


	}
}
