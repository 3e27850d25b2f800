/*
 * Turns an entered, possibly partial dotted name into a tree of SearchTreeNode objects that
 * follows the paths of a server types tree the name can match. BuildSearchTree splits the entered
 * criteria into NameParts. It then walks the types tree recursively, matching one name part per
 * level, and attaches a search node under its parent only when the node's own subtree reaches the
 * end of the name. Leading owners left empty or not typed are filled from the default-owner map,
 * and those branches consume no name part. When local member owners are given, their ancestor
 * names are merged with the entered name into extra name chunks, and each chunk is built into the
 * same root with the unfiltered allowed types. All per-build state travels in a BuilderContext,
 * and this class keeps no fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public abstract class SearchTreeBuilder
    {
        /// <summary>
        /// Subclasses supply the types tree; BuildSearchTree fetches it once per build and stores
        /// it in the context.
        /// </summary>
        protected abstract IServerTypesTree GetTypesTree();

        /// <summary>
        /// A function-call operator token adds no part of its own. It marks the previous part as a
        /// function, or, when it comes first, adds a nameless function part. Example: criteria f
        /// followed by the operator give one part f with IsFunction set. An empty text becomes a
        /// part flagged IsDefaultOwner, to be filled later from the default-owner map.
        /// </summary>
        protected virtual void AppendNamePart(List<NamePart> list, CriteriaInfo part, DbObjectType allowedOwnersTypes)
        {
            if (!FunctionCallOperatorToken.Equal(part.Text))
                list.Add(new NamePart
                {
                    Text = part.Text, AllowedTypes = allowedOwnersTypes,
                    IsDefaultOwner = string.IsNullOrEmpty(part.Text),
                    MemberModifier = part.Access
                });
            else
                if (list.Count == 0)
                list.Add(new NamePart
                {
                    IsFunction = true, AllowedTypes = allowedOwnersTypes,
                    MemberModifier = part.Access
                });
            else
                list[list.Count - 1].IsFunction = true;
        }
        /// <summary>
        /// One segment of a name to match. LocalOwnerAccess defaults to Members, its first enum
        /// value, so parts built from the entered name have NeedMembers true and IsLocalOwner false
        /// unless a merge sets otherwise.
        /// </summary>
        protected class NamePart
        {
            public string Text;
            public bool IsFunction;
            public bool IsDefaultOwner;
            public MemberModifier MemberModifier;
            public OwnerAccessKind LocalOwnerAccess;
            /// <summary>
            /// Passed on to the search node. The node's PerformAction then counts as success in
            /// ProcessDefaultOwners.
            /// </summary>
            public bool PerformAction;
            /// <summary>
            /// Mask of types this part may match; GetTypesNodes filters types tree children with
            /// it.
            /// </summary>
            public DbObjectType AllowedTypes;

            public bool IsLocalOwner
            {
                get
                {
                    return LocalOwnerAccess == OwnerAccessKind.Object || LocalOwnerAccess == OwnerAccessKind.Both;
                }
            }

            public bool NeedMembers
            {
                get
                {
                    return LocalOwnerAccess == OwnerAccessKind.Members || LocalOwnerAccess == OwnerAccessKind.Both;
                }
            }
        }
        /// <summary>
        /// Only the last part is marked to perform the action. Unless building for members, the
        /// last part is restricted to the result types while earlier parts keep the owner types. An
        /// empty criteria list yields an empty list.
        /// </summary>
        private List<NamePart> GetInputName(List<CriteriaInfo> enteredName, DbObjectType allowedOwnersTypes, DbObjectType allowedResultTypes, bool buildForMembers)
        {
            var nameParts = new List<NamePart>(enteredName.Count);

            for (var i = 0; i < enteredName.Count; i++)
                AppendNamePart(nameParts, enteredName[i], allowedOwnersTypes);

            if (nameParts.Count > 0)
            {
                var lastPart = nameParts[nameParts.Count - 1];
                lastPart.PerformAction = true;
                if (!buildForMembers)
                    lastPart.AllowedTypes = allowedResultTypes;
            }
            
            return nameParts;
        }

        protected enum OwnerAccessKind
        {
            Members,
            Object,
            Both
        }

        /// <summary>
        /// Walks up through Parent from the local owner, stopping at null, a null name or an IsFLI
        /// declaration. Each part is inserted at the front, so the list ends up outermost first.
        /// IsUnreal declarations contribute only the mapped name for their type and are skipped
        /// when the map has none.
        /// </summary>
        private List<NamePart> GetLocalOwnerName(IDeclaration localOwner, IDefaultNameMap nameMap)
        {
            var loNameParts = new List<NamePart>();

            for (IDeclaration obj = localOwner; obj != null && obj.Name != null && (!obj.IsFLI()); obj = obj.Parent)
            {
                if (obj.IsUnreal())
                {
                    string name;
                    if (nameMap != null && nameMap.TryGetValue(obj.Type, out name))
                        loNameParts.Insert(0, new NamePart { Text = name, AllowedTypes = (DbObjectType)obj.Type });
                }
                else
                {
                    string defaultName;
                    // A real object counts as a default owner only when its name equals the mapped
                    // default name, ignoring case.
                    bool isDefaultOwner = nameMap != null && nameMap.TryGetValue(obj.Type, out defaultName) && string.Equals(defaultName, obj.Name, StringComparison.OrdinalIgnoreCase);
                    loNameParts.Insert(0, new NamePart { Text = obj.Name, AllowedTypes = (DbObjectType)obj.Type, IsDefaultOwner = isDefaultOwner });
                }
            }

            return loNameParts;
        }

        protected virtual bool IsTypedObject(DbObjectType type)
        {
            return (type & DbObjectType.TypedItems) != 0;
        }

        /// <summary>
        /// Returns the code context's local-owners filter. When that filter has table-source bits,
        /// it also gains the types of local owners that are table-source references and loses
        /// Synonym, Parameter and Variable. Without a code context the result is Unknown, and
        /// BuildSearchTree then removes nothing.
        /// </summary>
        protected virtual DbObjectType GetOwnersFilter(ICodeContext codeContext, IList<IDeclaration> localMemberOwners)
        {
            var filter = codeContext != null ? (DbObjectType) codeContext.LocalOwnersFilter : DbObjectType.Unknown;
            if (filter != DbObjectType.Unknown && (filter & DbObjectType.TableSource) != 0)
            {
                foreach (var lo in localMemberOwners)
                {
                    DbObjectType t = (DbObjectType) lo.Type;
                    if ((t & DbObjectType.TableSourceReferences) != 0)
                        filter = filter | t;
                }
                filter &= ~DbObjectType.Synonym;
                filter &= ~(DbObjectType.Parameter | DbObjectType.Variable);
            }
            return filter;
        }

        /// <summary>
        /// The root is terminal only when no name was entered and the root still has children of an
        /// allowed result type, so an empty name makes the root itself a terminal node.
        /// </summary>
        private SearchTreeNode CreateRoot(BuilderContext context)
        {
            var rootChildrenMask = context.TypesTree.Root.ChildrenMask & context.AllowedResultTypes;
            bool isTerminalRoot = context.InputName.Count == 0 && rootChildrenMask != DbObjectType.Unknown;

            var root = new SearchTreeNode(null, context.TypesTree.Root.Type, false, false, isTerminalRoot, false, rootChildrenMask);
            return root;
        }

        /// <summary>
        /// The local-owner filter narrows the context's types before the entered name is parsed, so
        /// the last name part also takes the narrowed result types. Local-owner chunks are built
        /// into the same root after the main pass, each with the unfiltered types from parameters.
        /// </summary>
        public SearchTreeNode BuildSearchTree(SearchStrategyParameters parameters, IList<IDeclaration> localMemberOwners, bool buildForMembers)
        {
            var context = new BuilderContext();

            context.SearchParameters = parameters;
            context.LocalOwners = localMemberOwners;
            context.BuildForMembers = buildForMembers;
            context.TypesTree = GetTypesTree();
            context.AllowedOwnersTypes = (DbObjectType)parameters.AllowedOwnersTypes;
            context.AllowedResultTypes = (DbObjectType)parameters.AllowedResultTypes;

            var haveLocalOwners = localMemberOwners != null && localMemberOwners.Count > 0;

            if (haveLocalOwners)
            {
                var loFilter = GetOwnersFilter(parameters.CodeContext, localMemberOwners);

                if (loFilter != DbObjectType.Unknown)
                {
                    context.AllowedResultTypes &= ~loFilter;
                    context.AllowedOwnersTypes &= ~loFilter;
                }
            }
            context.InputName = GetInputName(parameters.EnteredName, context.AllowedOwnersTypes, context.AllowedResultTypes, buildForMembers);

            var result = CreateRoot(context);

            BuildSearchSubTree(context, result, context.TypesTree.Root, 0);

            if (haveLocalOwners)
            {
                foreach (var localOwner in localMemberOwners)
                {
                    // Each local owner can yield several chunks, and each chunk becomes its own
                    // branch.
                    var fullNames = GetFullNameChunks(localOwner, context.InputName, parameters.DefaultOwners);

                    foreach (var fullName in fullNames)
                        BuildLocalOwnerSearchSubTree(context, result, fullName, parameters.AllowedOwnersTypes, parameters.AllowedResultTypes);
                }
            }
            return result;
        }

        /// <summary>
        /// Steps through the local owner name from a start index and through the entered name from
        /// its beginning, in lockstep, comparing text case-insensitively. An empty entered part
        /// stands for the default owner name of the local owner part's types. Returns the indices
        /// where matching stopped. Example: with local owner [s, t], entered name [t, c] and start
        /// 1, t equals t, so the result is (2, 1).
        /// </summary>
        private Tuple<int, int> CompareNameParts(List<NamePart> localOwnerName, int localOwnerStartIndex, List<NamePart> inputName, IDefaultNameMap defaultOwners)
        {
            int loIndex = localOwnerStartIndex;
            int inputIndex = 0;
            for (; loIndex < localOwnerName.Count && inputIndex < inputName.Count; loIndex++, inputIndex++)
            {
                var loPart = localOwnerName[loIndex];
                var inPart = inputName[inputIndex].Text;

                if (string.IsNullOrEmpty(inPart))
                    defaultOwners.TryGetValue(loPart.AllowedTypes, out inPart);

                if (!string.Equals(loPart.Text, inPart, StringComparison.OrdinalIgnoreCase))
                    break;
            }
            return new Tuple<int, int>(loIndex, inputIndex);
        }

        /// <summary>
        /// Starts from a new list of the local owner's parts. If entered parts remain at
        /// inputIndex, they are appended. Otherwise the last local owner part is replaced, not
        /// changed in place, by a copy marked to perform the action with the given access kind, so
        /// parts shared with other chunks stay unmarked. The replacing branch needs a non-empty
        /// local owner name, and callers reach it only when the name has parts.
        /// </summary>
        private List<NamePart> MergeNameParts(List<NamePart> localOwnerName, List<NamePart> inputName, int inputIndex, OwnerAccessKind localOwnerAccess)
        {
            var chunk = new List<NamePart>(localOwnerName);

            if (inputIndex >= 0 && inputIndex < inputName.Count) // parse input name with Lo
            {
                chunk.AddRange(inputName.GetRange(inputIndex, inputName.Count - inputIndex));
            }
            else // parse all name with Lo
            {
                int lastIndex = chunk.Count - 1;
                var lastLoPart = chunk[lastIndex];

                chunk[lastIndex] = new NamePart
                {
                    AllowedTypes = lastLoPart.AllowedTypes,
                    IsFunction = lastLoPart.IsFunction,
                    Text = lastLoPart.Text,
                    PerformAction = true,
                    LocalOwnerAccess = localOwnerAccess
                };
            }
            
            return chunk;
        }

        /// <summary>
        /// Each chunk is a full name: the local owner's path followed by whatever is left of the
        /// entered name. Matching may start at a later local owner part only while every part
        /// skipped so far is a default owner.
        /// </summary>
        private List<List<NamePart>> GetFullNameChunks(IDeclaration localOwner, List<NamePart> inputName, IDefaultNameMap defaultOwners)
        {
            var result = new List<List<NamePart>>();

            var localOwnerName = GetLocalOwnerName(localOwner, defaultOwners);

            for (int loStartIndex = 0; loStartIndex < localOwnerName.Count; loStartIndex++)
            {
                var indexes = CompareNameParts(localOwnerName, loStartIndex, inputName, defaultOwners);

                int loIndex = indexes.Item1;
                int inputIndex = indexes.Item2;

                if (loIndex == localOwnerName.Count)
                {
                    // all Lo name paths are used
                    result.Add(MergeNameParts(localOwnerName, inputName, inputIndex, OwnerAccessKind.Members));
                }
                else if (loIndex == localOwnerName.Count - 1 && inputIndex == inputName.Count)
                {
                    // can change parts of the name parth to the right
                    // only name (without owner) can be changed
                    result.Add(MergeNameParts(localOwnerName, inputName, inputIndex, inputName.Count == 0 ? OwnerAccessKind.Both : OwnerAccessKind.Object));
                }

                // Example: for path [d, s, t] with d a default owner, start 0 is tried, then start
                // 1, and the loop stops there because s is not a default owner.
                if (!localOwnerName[loStartIndex].IsDefaultOwner)
                    break;
            }

            // A fallback chunk puts the whole entered name after the full local owner path, unless
            // some entered part is empty. With nothing entered, the fallback adds only the path
            // itself, and only when no chunk was found and the path has parts.
            if (inputName.Count > 0) 
            {
                if (!inputName.Exists(part => part.IsDefaultOwner))
                    result.Add(MergeNameParts(localOwnerName, inputName, 0, OwnerAccessKind.Members));
            }
            else
                if (result.Count == 0 && localOwnerName.Count > 0)
                    result.Add(MergeNameParts(localOwnerName, inputName, 0, OwnerAccessKind.Both));
            
            return result;
        }

        /// <summary>
        /// Copies the context but swaps in the chunk as the name and uses the given unfiltered
        /// types. It then builds into the shared search root from the types tree root.
        /// </summary>
        private bool BuildLocalOwnerSearchSubTree(BuilderContext context, SearchTreeNode searchRoot, List<NamePart> localFullName, Shell.Common.BitSet allowedOwnersTypes, Shell.Common.BitSet allowedResultTypes)
        {
            var loContext = new BuilderContext
            {
                SearchParameters = context.SearchParameters,
                LocalOwners = context.LocalOwners,
                BuildForMembers = context.BuildForMembers,
                InputName = localFullName,
                TypesTree = context.TypesTree,
                AllowedOwnersTypes = (DbObjectType)allowedOwnersTypes,
                AllowedResultTypes = (DbObjectType)allowedResultTypes
            };

            return BuildSearchSubTree(loContext, searchRoot, loContext.TypesTree.Root, 0);
        }
        
        /// <summary>
        /// Matches the part at nameIndex against the children of typesNode and recurses one level
        /// per part. Returns whether any path reached the end of the name, which decides whether
        /// the caller keeps the node.
        /// </summary>
        private bool BuildSearchSubTree(BuilderContext context, SearchTreeNode parentSearchNode, TypesTreeNode typesNode, int nameIndex)
        {
            bool result = false;

            var inputName = context.InputName;

            // Three cases: a part remains to match; nothing was entered, so only default owners or
            // a terminal parent can succeed; or the whole name is consumed, and VerifyInputName
            // decides.
            if (nameIndex < inputName.Count)
            {
                var namePart = inputName[nameIndex];
                var defaultOwners = context.SearchParameters.DefaultOwners;

                foreach (var node in GetTypesNodes(typesNode, namePart.AllowedTypes))
                {
                    bool hasName = !string.IsNullOrEmpty(namePart.Text);

                    // Function parts skip this branch, so they match only through the typed-object
                    // branch below, which needs a name.
                    if (!namePart.IsFunction)
                    {
                        string ownerName = namePart.Text;

                        // An empty part takes the default owner name for the node's type. If that
                        // type has none, this node is not tried.
                        if (hasName || defaultOwners.TryGetValue(node.Type, out ownerName))
                        {
                            // Members are allowed under this node only when the part needs
                            // members; otherwise its children mask is empty.
                            var scopeChildrenMask = namePart.NeedMembers ? node.ChildrenMask & context.AllowedResultTypes : 0;
                            var searchNode = new SearchTreeNode(ownerName, node.Type, namePart.IsFunction, false, namePart.PerformAction, namePart.IsLocalOwner, scopeChildrenMask);
                            // A SchemaName modifier on the part selects the schema-name scope.
                            searchNode.ScopeTypeFilter = namePart.MemberModifier.HasFlag(MemberModifier.SchemaName) 
                                ? ScriptScopeType.ObjectSchemaNameScope
                                : ScriptScopeType.ObjectNameScope;
                            
                            result |= BuildSearchSubTree(context, parentSearchNode, searchNode, node, nameIndex + 1);
                        }
                    }
                    // A named part on a typed object is also tried against every data type, with
                    // the data type's children as members. This is the only place the fourth
                    // constructor argument is true.
                    if (hasName && IsTypedObject(node.Type))
                    {
                        foreach (var dataType in context.TypesTree.DataTypes)
                        {
                            var scopeChildrenMask = namePart.NeedMembers ? dataType.ChildrenMask & context.AllowedResultTypes : DbObjectType.Unknown;
                            var searchNode = new SearchTreeNode(namePart.Text, node.Type, namePart.IsFunction, true, namePart.PerformAction, namePart.IsLocalOwner, scopeChildrenMask);
                            searchNode.ScopeTypeFilter = namePart.MemberModifier.HasFlag(MemberModifier.SchemaName)
                                ? ScriptScopeType.ObjectSchemaNameScope
                                : ScriptScopeType.ObjectNameScope;

                            result |= BuildSearchSubTree(context, parentSearchNode, searchNode, dataType, nameIndex + 1);
                        }
                    }
                }

                // Default owners are tried alongside the named match. ProcessDefaultOwners expands
                // them only at index 0.
                result |= ProcessDefaultOwners(context, parentSearchNode, typesNode, nameIndex);
            }
            else if (inputName.Count == 0)
                result = ProcessDefaultOwners(context, parentSearchNode, typesNode, nameIndex);
            else
                result = VerifyInputName(context, parentSearchNode, typesNode, nameIndex);

            return result;
        }

        /// <summary>
        /// Default owners are inserted only at index 0, before any entered part is consumed. Each
        /// child of an allowed owner type that has a default owner gets a subtree at the same
        /// index, and that call lands here again, so a default owner can chain under another. The
        /// parent's own PerformAction counts as success, so a terminal node is kept even without
        /// such branches.
        /// </summary>
        private bool ProcessDefaultOwners(BuilderContext context, SearchTreeNode parentSearchNode, TypesTreeNode parentTypesNode, int nameIndex)
        {
            bool result = false;

            if (nameIndex == 0)
            {
                var defaultOwners = context.SearchParameters.DefaultOwners;
                foreach (var node in GetTypesNodes(parentTypesNode, context.AllowedOwnersTypes))
                    if (defaultOwners.Contains(node.Type))
                        result |= BuildDefaultOwnerSearchSubTree(context, parentSearchNode, node, nameIndex);
            }
            return result || parentSearchNode.PerformAction;
        }

        /// <summary>
        /// By default, succeeds once every part has been consumed. It is reached only at the end of
        /// a non-empty name.
        /// </summary>
        protected virtual bool VerifyInputName(BuilderContext context, SearchTreeNode parentSearchNode, TypesTreeNode typesNode, int nameIndex)
        {
            return nameIndex == context.InputName.Count;
        }

        /// <summary>
        /// Uses the indexer, so it relies on the caller having checked Contains. The node consumes
        /// no name part, hence the unchanged nameIndex. It is terminal only when no name was
        /// entered and it has allowed result children.
        /// </summary>
        protected virtual bool BuildDefaultOwnerSearchSubTree(BuilderContext context, SearchTreeNode parentSearchNode, TypesTreeNode defaultOwnerNode, int nameIndex)
        {
            var ownerName = context.SearchParameters.DefaultOwners[defaultOwnerNode.Type];
            var scopeChildrenMask = defaultOwnerNode.ChildrenMask & context.AllowedResultTypes;

            bool isTerminalRoot = context.InputName.Count == 0 && scopeChildrenMask != DbObjectType.Unknown;

            var searchNode = new SearchTreeNode(ownerName, defaultOwnerNode.Type, false, false, isTerminalRoot, false, scopeChildrenMask);

            return BuildSearchSubTree(context, parentSearchNode, searchNode, defaultOwnerNode, nameIndex);
        }

        /// <summary>
        /// Builds the child's subtree first and attaches the child only if that succeeded, so
        /// dead-end branches never enter the search tree.
        /// </summary>
        protected bool BuildSearchSubTree(BuilderContext context, SearchTreeNode parentSearchNode, SearchTreeNode childSearchNode, TypesTreeNode childTypesNode, int nameIndex)
        {
            bool result = BuildSearchSubTree(context, childSearchNode, childTypesNode, nameIndex);

            if (result)
                parentSearchNode.Add(childSearchNode);

            return result;
        }

        /// <summary>
        /// Lazily yields children whose type shares any bit with the mask.
        /// </summary>
        private IEnumerable<TypesTreeNode> GetTypesNodes(TypesTreeNode parentNode, DbObjectType searchMask)
        {
            return parentNode.Where(child => (child.Type & searchMask) != DbObjectType.Unknown);
        }

        /// <summary>
        /// Per-build state passed through the recursion. Local-owner builds get a copy with a
        /// different name and different types.
        /// </summary>
        protected class BuilderContext
        {
            public SearchStrategyParameters SearchParameters;
            public IList<IDeclaration> LocalOwners;
            public bool BuildForMembers;

            public List<NamePart> InputName;
            public IServerTypesTree TypesTree;
            public DbObjectType AllowedResultTypes;
            public DbObjectType AllowedOwnersTypes;
        }
    }
}
