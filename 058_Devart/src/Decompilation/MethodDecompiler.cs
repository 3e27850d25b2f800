using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

using CecilTypeUtilities;
using ICSharpCode.Decompiler;
using ICSharpCode.Decompiler.Ast;
using ICSharpCode.NRefactory.CSharp;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Devart.LinqInsight;

namespace Decompilation {

    sealed class MethodDecompiler {
        private SourceCodeInfo _location;
        private MethodDefinition _method;
        private TypeDefinition _type;
        private AssemblyDefinition _assembly;
        /// <summary>
        /// Stays null when the assembly has no symbols, because ReadSymbols is only called after
        /// HasSymbols succeeds.
        /// </summary>
        private MethodSymbols _symbols;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MethodDecompiler(SourceCodeInfo location) {
            _location = location;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MethodDefinition GetTargetMethod() {
            return _method;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetTargetMethod(MethodDefinition value) {
            _method = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TypeDefinition GetDeclaringType() {
            return _type;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDeclaringType(TypeDefinition value) {
            _type = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal AssemblyDefinition GetTargetAssembly() {
            return _assembly;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetTargetAssembly(AssemblyDefinition value) {
            _assembly = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MethodSymbols GetMethodSymbols() {
            return _symbols;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetMethodSymbols(MethodSymbols value) {
            _symbols = value;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SyntaxTree DecompileToSyntaxTree() {
            // The reader is built from the assembly's own directory before it reads the file
            // itself.
            AssemblyFilter reader = new AssemblyFilter(System.IO.Path.GetDirectoryName(_location.AssemblyLocation));
            AssemblyDefinition assembly = reader.ReadAssembly(_location.AssemblyLocation);
            SetTargetMethod(FindMethod(assembly.MainModule));

            // Null here means no type had the target name, or the first type with that name had no
            // matching overload; the message names the method and the assembly.
            if (GetTargetMethod() == null) {
                throw new InvalidOperationException(string.Format(Strings.InvalidMethodSourceLocation, _location.MethodName, assembly.FullName));
            }

            SetDeclaringType(GetTargetMethod().DeclaringType);
            SetTargetAssembly(GetDeclaringType().Module.Assembly);
            // When no symbols are reported, _symbols keeps its earlier value, which is null on a
            // fresh instance.
            if (AssemblyFilter.HasSymbols(_location.AssemblyLocation)) {
                SetMethodSymbols(ReadSymbols(GetTargetMethod()));
            }

            return TransformMethod(GetTargetMethod());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private MethodSymbols ReadSymbols(MethodDefinition method) {
            MethodSymbols symbols;
            var provider = new Mono.Cecil.Pdb.PdbReaderProvider();
            // The PDB path comes from swapping the extension, so bin\App.dll is read as
            // bin\App.pdb; the reader is disposed once the method symbols are filled.
            using (var debugReader = provider.GetSymbolReader(GetTargetMethod().Module, Path.ChangeExtension(_location.AssemblyLocation, "pdb"))) {
                GetTargetMethod().Module.ReadSymbols(debugReader);
                // Method symbols are keyed by the target's metadata token, and the module must
                // load its symbols before the reader fills them.
                symbols = new MethodSymbols(GetTargetMethod().MetadataToken);
                debugReader.Read(symbols);
            }

            return symbols;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SyntaxTree TransformMethod(MethodDefinition method) {
            var settings = new DecompilerSettings();
            // Turning off using declarations keeps the tree limited to the method.
            settings.UsingDeclarations = false;
            ModuleDefinition module = method.DeclaringType.Module;
            CancellationToken cancellationToken = new CancellationToken();
            DecompilerContext context = new DecompilerContext(module) {CancellationToken = cancellationToken, CurrentType = method.DeclaringType, Settings = settings };
            var astBuilder = new AstBuilder(context);
            astBuilder.AddMethod(method);
            // Transformations must run after AddMethod and before SyntaxTree is read, or the tree
            // holds the untransformed output.
            astBuilder.RunTransformations();
            return astBuilder.SyntaxTree;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private MethodDefinition FindMethod(ModuleDefinition module) {
            // Starts false and becomes true as soon as any type with the target name is visited,
            // which stops the whole search.
            bool matchTypes = false;
            return FindMethod(module.Types, ref matchTypes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private MethodDefinition FindMethod(Mono.Collections.Generic.Collection<TypeDefinition> types, ref bool typeExists) {
            // Types are walked depth first in declaration order, and nested types are only
            // searched when the outer type's name does not match.
            foreach (var type in types) {
                MethodDefinition methodDef = null;
                if (_location.TypeFullName == TypeReferenceHelper.GetTypeName(type)) {
                    int paramCount = 0;
                    // A null parameter list counts as zero parameters, so only parameterless
                    // overloads can match.
                    if (_location.MethodParameters != null) {
                        paramCount = _location.MethodParameters.Count;
                    }
                    foreach (var method in type.Methods) {
                        // Constructors match on the flag alone, whatever their metadata name;
                        // other methods must match by name.
                        bool matchMethod = (method.IsConstructor && _location.IsConstructor) || method.Name == _location.MethodName;
                        matchMethod = matchMethod && method.Parameters.Count == paramCount;
                        if (matchMethod && paramCount > 0) {
                            // The loop stops at the first parameter that differs.
                            for (int pos = 0; pos < paramCount && matchMethod; pos++) {
                                var myParam = _location.MethodParameters[pos];
                                var refParam = method.Parameters[pos];

                                matchMethod = myParam.IsOut == refParam.IsOut && myParam.IsIn == refParam.IsIn && myParam.IsOptional == refParam.IsOptional;
                                // Out parameters are also by-reference in metadata, so ref is
                                // "by-reference and not out"; for out int x, IsRef must be false
                                // to match.
                                matchMethod = matchMethod && myParam.IsRef == (!refParam.IsOut && refParam.ParameterType.IsByReference);
                                matchMethod = matchMethod && myParam.IsParams == IsParamArray(refParam);
                                // Parameter names and type names must match exactly, not just the
                                // types.
                                matchMethod = matchMethod && myParam.Name == refParam.Name && myParam.TypeFullName == TypeReferenceHelper.GetTypeName(refParam.ParameterType);
                            }
                        }

                        // The first matching overload in declaration order wins.
                        if (matchMethod) {
                            methodDef = method;
                            break;
                        }
                    }

                    // Set even when no overload matched, so the caller returns null instead of
                    // trying later types with other names.
                    typeExists = true;
                } else if (type.HasNestedTypes) {
                    // Nested types share the same flag, so a name match deep inside also ends the
                    // outer loops.
                    methodDef = FindMethod(type.NestedTypes, ref typeExists);
                }

                if (methodDef != null || typeExists) {
                    return methodDef;
                }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsParamArray(ParameterDefinition parameter) {
            // A params parameter must be an array and carry ParamArrayAttribute, which is compared
            // by full name.
            if (parameter.HasCustomAttributes && parameter.ParameterType.IsArray) {
                return parameter.CustomAttributes.Any(ca => ca.AttributeType.FullName == "System.ParamArrayAttribute");
            }

            return false;
        }
    }
}
