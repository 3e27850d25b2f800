using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using ICSharpCode.NRefactory.CSharp;
using ICSharpCode.NRefactory.Utils;
using ICSharpCode.NRefactory.TypeSystem;
using ICSharpCode.Decompiler.Ast;
using Mono.Cecil;
using Mono.Cecil.Cil;
using ICSharpCode.NRefactory;

namespace TypeInference {
    sealed class VariableTypeTracker : IDisposable {
        private Mono.Cecil.TypeSystem _typeSystem;
        /// <summary>
        /// Keyed by simple name only; RegisterVariable and RegisterParameter use Add, so a second
        /// registration of the same name throws ArgumentException.
        /// </summary>
        private Dictionary<string, TypeReference> _varMap;
        /// <summary>
        /// Per variable, the assignments in reverse order of the list given to IndexAssignments.
        /// </summary>
        private Dictionary<string, LinkedList<AstNode>> _assignments;
        /// <summary>
        /// The list last given to IndexAssignments, held as is and returned by GetAssignments; null
        /// before the first call.
        /// </summary>
        private LinkedList<AstNode> _assignList;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal VariableTypeTracker(Mono.Cecil.TypeSystem typeSystem) {
            _typeSystem = typeSystem;
            _varMap = new Dictionary<string, TypeReference>();
            _assignments = new Dictionary<string, LinkedList<AstNode>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose() {
            _varMap.Clear();
            _assignments.Clear();
            _typeSystem = null;
            _varMap = null;
            _assignments = null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RegisterVariable(VariableInitializer node) {
            // Nothing is recorded when no type can be found for the initializer.
            TypeReference typeRef = GetVariableDeclType(node);
            if (typeRef != null) {
                _varMap.Add(node.Name, typeRef);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RegisterParameter(ParameterDeclaration node) {
            TypeReference typeRef = null;
            // The parameter's Cecil annotation takes priority; the syntax type is only a fallback.
            ParameterReference paramRef = node.Annotation<ParameterReference>();
            if (paramRef != null) {
                typeRef = paramRef.ParameterType;
            }

            if (typeRef == null) {
                typeRef = GetAstTypeRef(node.Type);
            }

            if (typeRef != null) {
                _varMap.Add(node.Name, typeRef);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RegisterForeachVariable(ForeachStatement node) {
            // Unlike the other register methods, this one skips a name that is already registered
            // instead of throwing.
            if (!_varMap.ContainsKey(node.VariableName)) {
                TypeReference typeRef = GetAstTypeRef(node.VariableType);
                if (typeRef != null) {
                    _varMap.Add(node.VariableName, typeRef);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void IndexAssignments(LinkedList<AstNode> assignments) {
            // The caller's list is held directly, so later changes to it show through
            // GetAssignments.
            _assignList = assignments;
            foreach (var assignment in assignments) {
                string varName = null;
                // Only initializers and assignments to a plain identifier are indexed; assignments
                // to members or indexers yield no name and are skipped.
                VariableInitializer varInit = assignment as VariableInitializer;
                if (varInit != null) {
                    varName = varInit.Name;
                } else {
                    AssignmentExpression assignExpr = assignment as AssignmentExpression;
                    if (assignExpr != null) {
                        IdentifierExpression identExpr = assignExpr.Left as IdentifierExpression;
                        if (identExpr != null) {
                            varName = identExpr.Identifier;
                        }
                    }
                }

                // Names that were never registered are ignored, so every key in _assignments is
                // also in _varMap.
                if (!string.IsNullOrEmpty(varName) && _varMap.ContainsKey(varName)) {
                    LinkedList<AstNode> assign;
                    if (!_assignments.TryGetValue(varName, out assign)) {
                        _assignments[varName] = assign = new LinkedList<AstNode>();
                    }

                    // AddFirst puts the newest entry in front: for input a = 1, a = 2, a = 3, the
                    // list for a reads a = 3, a = 2, a = 1.
                    assign.AddFirst(assignment);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal IEnumerable<AstNode> GetAssignments() {
            return _assignList;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TypeReference GetVariableType(string varName) {
            TypeReference typeRef;
            _varMap.TryGetValue(varName, out typeRef);
            return typeRef;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool HasAssignments(string varName) {
            LinkedList<AstNode> assignments = null;
            // Returns false for unknown names and for names that are known but have no indexed
            // assignments.
            if (_varMap.ContainsKey(varName)) {
                _assignments.TryGetValue(varName, out assignments);
            }

            return assignments != null && assignments.Count > 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal LinkedList<AstNode> GetVariableAssignments(string varName) {
            // The indexer throws KeyNotFoundException for a name with no assignments, so callers
            // check HasAssignments first.
            return _assignments[varName];
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private TypeReference GetVariableDeclType(VariableInitializer node) {
            // An inferred-type annotation overrides the declared type, which matters for var
            // declarations.
            TypeInformation typeInfo = node.Annotation<TypeInformation>();
            if (typeInfo != null) {
                return typeInfo.InferredType;
            }

            // The parent must be a VariableDeclarationStatement; another parent type throws on the
            // cast, and the null check only covers a node with no parent.
            VariableDeclarationStatement varDecl = (VariableDeclarationStatement)node.Parent;
            if (varDecl != null) {
                return GetAstTypeRef(varDecl.Type);
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TypeReference GetAstTypeRef(AstType type) {
            // A TypeReference annotation wins; keyword types such as int fall back to the
            // TypeSystem lookup below.
            TypeReference typeRef = type.Annotation<TypeReference>();
            if (typeRef == null) {
                PrimitiveType primitive = type as PrimitiveType;
                if (primitive != null) {
                    typeRef = GetSystemTypeRef(primitive.KnownTypeCode);
                }
            }

            return typeRef;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TypeReference GetSystemTypeRef(KnownTypeCode typeCode) {
            // Thirteen codes are mapped; any other code, such as Decimal or Object, returns null,
            // and the variable then goes unregistered.
            switch (typeCode) {
                case KnownTypeCode.Boolean: {
                        return _typeSystem.Boolean;
                    }
                case KnownTypeCode.Byte: {
                        return _typeSystem.Byte;
                    }
                case KnownTypeCode.Char: {
                        return _typeSystem.Char;
                    }
                case KnownTypeCode.Double: {
                        return _typeSystem.Double;
                    }
                case KnownTypeCode.Int16: {
                        return _typeSystem.Int16;
                    }
                case KnownTypeCode.Int32: {
                        return _typeSystem.Int32;
                    }
                case KnownTypeCode.Int64: {
                        return _typeSystem.Int64;
                    }
                case KnownTypeCode.SByte: {
                        return _typeSystem.SByte;
                    }
                case KnownTypeCode.Single: {
                        return _typeSystem.Single;
                    }
                case KnownTypeCode.String: {
                        return _typeSystem.String;
                    }
                case KnownTypeCode.UInt16: {
                        return _typeSystem.UInt16;
                    }
                case KnownTypeCode.UInt32: {
                        return _typeSystem.UInt32;
                    }
                case KnownTypeCode.UInt64: {
                        return _typeSystem.UInt64;
                    }
                default:
                    return null;
            }

        }

    }

}
