/*
 * Accumulates, for one analysis pass, the types and members referenced, the variables in scope and
 * generated output lines. Variables are first staged in a pending map by AddEntry, then moved into
 * the committed map by CommitEntries; FindEntryType searches both. Assignment nodes come from the
 * VariableTypeTracker, and MarkVisited records which have been consumed so HasUnvisitedNodes and
 * EnumerateNodes skip them. Clone copies this state so a branch can be explored without altering
 * the original.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Mono.Cecil;
using ICSharpCode.NRefactory.CSharp;
using TypeInference;
using hLZZRIfvpFePCZfUMu;

namespace DependencyAnalysis {
  internal class ReferenceCollector {
    private HashSet<TypeReference> typeReferences;
    private HashSet<MemberReference> memberReferences;
    /// <summary>
    /// Entries added since the last CommitEntries.
    /// </summary>
    private Dictionary<string, ScopeEntry> aliasedVarMap;
    private Dictionary<string, ScopeEntry> varMap;
    private HashSet<AstNode> usedVars;
    private StringBuilder output;
    private VariableTypeTracker astBuilder;
    
    internal ReferenceCollector(VariableTypeTracker AstBuilder) {
      astBuilder = AstBuilder;
      typeReferences = new HashSet<TypeReference>();
      memberReferences = new HashSet<MemberReference>();
      aliasedVarMap = new Dictionary<string, ScopeEntry>();
      varMap = new Dictionary<string, ScopeEntry>();
      usedVars = new HashSet<AstNode>();
      output = new StringBuilder();
    }
    
    /// <summary>
    /// Sets and maps are copied so later additions stay separate, but ScopeEntry objects are
    /// shared; output starts empty.
    /// </summary>
    private ReferenceCollector(ReferenceCollector Other) {
      astBuilder = Other.astBuilder;
      typeReferences = new HashSet<TypeReference>(Other.GetTypeReferences());
      memberReferences = new HashSet<MemberReference>(Other.GetMemberReferences());
      aliasedVarMap = new Dictionary<string, ScopeEntry>(Other.aliasedVarMap);
      varMap = new Dictionary<string, ScopeEntry>(Other.varMap);
      usedVars = new HashSet<AstNode>(Other.usedVars);
      output = new StringBuilder();
    }
    
    internal IEnumerable<TypeReference> GetTypeReferences() {
      return typeReferences;
    }
    
    internal IEnumerable<MemberReference> GetMemberReferences() {
      return memberReferences;
    }
    
    internal bool HasOutput() {
      return output.Length > 0;
    }
    
    internal void AddEntry(string name, TypeReference type, bool isLambdaParam = false, AstNode node = null) {
      ScopeEntry vi = new ScopeEntry() { Name = name, Type = type, Node = node, IsLambdaParam = isLambdaParam };
      // Dictionary.Add throws if the name is already pending.
      aliasedVarMap.Add(name, vi);
    }
    
    internal void AddTypeReference(TypeReference typeReference) {
      typeReferences.Add(typeReference);
    }
    
    internal void AddMemberReference(MemberReference MemberReference) {
      memberReferences.Add(MemberReference);
    }
    
    internal void AppendOutputLine(string Code) {
      output.AppendLine(Code);
    }
    
    internal TypeReference FindEntryType(string Name) {
      ScopeEntry vi;
      // A pending entry shadows a committed one with the same name.
      if (aliasedVarMap.TryGetValue(Name, out vi) || varMap.TryGetValue(Name, out vi))
        return vi.Type;
      else
        return null;
    }
    
    internal string GetOutput() {
      return output.ToString();
    }
    
    internal void MarkVisited(AstNode Node) {
      usedVars.Add(Node);
    }
    
    internal TypeReference ResolveType(string Name) {
      return astBuilder.GetVariableType(Name);
    }
    
    /// <summary>
    /// True while the tracker holds an assignment to Name that has not been passed to MarkVisited.
    /// </summary>
    internal bool HasUnvisitedNodes(string Name) {
      if (astBuilder.HasAssignments(Name)) {
        foreach (AstNode node in astBuilder.GetVariableAssignments(Name))
          if (!usedVars.Contains(node))
            return true;
      }
      return false;
    }
    
    /// <summary>
    /// Lazily yields the same nodes HasUnvisitedNodes looks for, checking usedVars at enumeration
    /// time.
    /// </summary>
    internal IEnumerable<AstNode> EnumerateNodes(string Name) {
      if (astBuilder.HasAssignments(Name)) {
        foreach (AstNode node in astBuilder.GetVariableAssignments(Name))
          if (!usedVars.Contains(node))
            yield return node;
      }
    }
    
    internal ICollection<ScopeEntry> CommitEntries() {
      foreach (KeyValuePair<string, ScopeEntry> pair in aliasedVarMap)
        varMap.Add(pair.Key, pair.Value);
      
      // Replacing rather than clearing the pending map keeps this Values collection valid for the
      // caller.
      ICollection<ScopeEntry> committed = aliasedVarMap.Values;
      aliasedVarMap = new Dictionary<string, ScopeEntry>();
      return committed;
    }
    
    internal ReferenceCollector Clone() {
      return new ReferenceCollector(this);
    }
  }
}
