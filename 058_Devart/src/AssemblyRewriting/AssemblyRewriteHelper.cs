/*
 * Rewrites third-party assemblies with Mono.Cecil so that given types and members become reachable
 * from outside, then builds a list of dependency paths. GetDependencyPaths first gathers assembly
 * references from the inheritance chains of the members. It then collects the assemblies that must
 * change, widening visibility and adding InternalsVisibleTo along the way. Those assemblies are
 * written to the output directory, and each reference maps to its rewritten file, its resolved
 * file or a fallback entry. The module's assembly resolver must be an AssemblyFilter, since every
 * step casts it and relies on it for framework checks, paths and resolution.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Mono.Cecil;

namespace AssemblyRewriting {
  static class AssemblyRewriteHelper {
    /// <summary>
    /// Returns one entry per collected reference except the one whose name matches message 2502. An
    /// entry is the rewritten path when this run wrote that assembly, otherwise the resolver's
    /// path. If neither file exists, it is the reference name plus suffix 24. Two entries, 2574 and
    /// 2608, are appended when no reference matched names 2522 or 2548, compared
    /// case-insensitively.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)] internal static List<string> GetDependencyPaths(AssemblyDefinition assembly, List<TypeReference> types, List<MemberReference> members, string outputDirectory) {
      List<AssemblyNameReference> references = CollectReferences((DYruMyXnbNjXCV7NC9.AssemblyFilter) assembly.MainModule.AssemblyResolver, assembly.MainModule.Runtime, members);
      DYruMyXnbNjXCV7NC9.AssemblyFilter filter = (DYruMyXnbNjXCV7NC9.AssemblyFilter)(object) assembly.MainModule.AssemblyResolver;
      HashSet<AssemblyDefinition> changedAssemblies = CollectChangedAssemblies(filter, types, members);
      Dictionary<AssemblyNameReference, string> writtenPaths = WriteAssemblies(changedAssemblies, filter, outputDirectory);
      List<string> paths = new List<string>();
      bool hasFirstRequired = false;
      bool hasSecondRequired = false;
      string path;
      foreach (AssemblyNameReference reference in references) {
        if (reference.Name != eNNmfDMNt4tvp2nCre.Messages.GetString(2502)) {
          hasFirstRequired |= reference.Name.Equals(eNNmfDMNt4tvp2nCre.Messages.GetString(2522), StringComparison.OrdinalIgnoreCase);
          hasSecondRequired |= reference.Name.Equals(eNNmfDMNt4tvp2nCre.Messages.GetString(2548), StringComparison.OrdinalIgnoreCase);
          // writtenPaths uses AssemblyNameComparer, so the freshly parsed keys from
          // WriteAssemblies still match these references.
          if (!writtenPaths.TryGetValue(reference, out path)) {
            path = filter.GetAssemblyPath(reference);
          }

          if (File.Exists(path)) {
            paths.Add(path);
          }
          else {
            paths.Add(reference.Name + eNNmfDMNt4tvp2nCre.Messages.GetString(24));
          }
        }
      }

      if (!hasFirstRequired) {
        paths.Add(eNNmfDMNt4tvp2nCre.Messages.GetString(2574));
      }

      if (!hasSecondRequired) {
        paths.Add(eNNmfDMNt4tvp2nCre.Messages.GetString(2608));
      }

      return paths;
    }

    /// <summary>
    /// Walks each member's declaring type up through its base types and records the name of every
    /// assembly seen, plus that assembly's own references, keyed by full name.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)] private static List<AssemblyNameReference> CollectReferences(DYruMyXnbNjXCV7NC9.AssemblyFilter filter, TargetRuntime runtime, List<MemberReference> members) {
      HashSet<string> visitedAssemblies = new HashSet<string>();
      Dictionary<string, AssemblyNameReference> referencesByName = new Dictionary<string, AssemblyNameReference>();
      TypeDefinition type;
      foreach (MemberReference member in members) {
        // Resolve can return null, which ends the walk for types whose definitions cannot be
        // found.
        for (type = member.DeclaringType.Resolve(); type != null; type = type.BaseType.Resolve()) {
          // Each assembly's reference list is read only once, however many types come from it.
          if (visitedAssemblies.Add(((MemberReference) type).Module.Assembly.FullName)) {
            referencesByName[((MemberReference) type).Module.Assembly.FullName] = (AssemblyNameReference) ((MemberReference) type).Module.Assembly.Name;
            foreach (AssemblyNameReference reference in ((MemberReference) type).Module.Assembly.MainModule.AssemblyReferences) {
              referencesByName[reference.FullName] = reference;
            }
          }

          // System.Object has a null BaseType, and calling Resolve on it would throw, so the walk
          // stops here.
          if (type.BaseType == null) break;
        }
      }

      bool hasRuntime;
      {
        HashSet<string> addedNames = new HashSet<string>();
        {
          List<AssemblyNameReference> result = new List<AssemblyNameReference>();
          {
            int runtimeVersion;
            // Passes run from the target runtime down to 0, and only the first reference per
            // simple name is kept. With TargetRuntime Net_4_0 (3), a version-3 reference beats a
            // version-2 reference of the same name. References without a runtime version are taken
            // in the first pass.
            for (runtimeVersion = (int) runtime; runtimeVersion >= 0; runtimeVersion--) {
              foreach (AssemblyNameReference reference in referencesByName.Values) {
                hasRuntime = DYruMyXnbNjXCV7NC9.AssemblyFilter.HasRuntimeVersion(reference);
                if (!hasRuntime || (int)DYruMyXnbNjXCV7NC9.AssemblyFilter.GetRuntimeVersion(reference) == runtimeVersion) {
                  if (addedNames.Add(reference.Name)) {
                    // Non-framework references are re-parsed from their full name, so the result
                    // holds a detached copy rather than the module's own reference object.
                    if (filter.IsFrameworkAssembly(reference)) {
                      result.Add(reference);
                    }
                    else {
                      result.Add(AssemblyNameReference.Parse(reference.FullName));
                    }
                  }
                }
              }
            }

            return result;
          }
        }
      }
    }

    /// <summary>
    /// Writes each changed assembly, with symbols, under its original file name into the output
    /// directory. It returns the new path keyed by assembly name. Two changed assemblies with equal
    /// names would make Add throw.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)] private static Dictionary<AssemblyNameReference, string> WriteAssemblies(HashSet<AssemblyDefinition> changedAssemblies, DYruMyXnbNjXCV7NC9.AssemblyFilter filter, string outputDirectory) {
      Dictionary<AssemblyNameReference, string> writtenPaths = new Dictionary<AssemblyNameReference, string>(changedAssemblies.Count, (IEqualityComparer<AssemblyNameReference>)DYruMyXnbNjXCV7NC9.AssemblyFilter.AssemblyNameComparer.Default);
      System.Reflection.StrongNameKeyPair keyPair = new System.Reflection.StrongNameKeyPair(File.ReadAllBytes(Devart.LinqInsight.Config.Compiler.KeyFilePath));
      WriterParameters parameters = new WriterParameters();
      parameters.WriteSymbols = true;
      string originalPath, outputPath;
      foreach (AssemblyDefinition assembly in changedAssemblies) {
        // Assemblies that already carry a token get no key pair. Unsigned ones are signed with the
        // configured key, matching the token that AddReferencedAssemblies puts on references to
        // them.
        if (HasPublicKeyToken(assembly.Name)) {
          parameters.StrongNameKeyPair = null;
        }
        else {
          parameters.StrongNameKeyPair = keyPair;
        }

        originalPath = filter.GetAssemblyPath(assembly.Name);
        outputPath = Path.Combine(outputDirectory, Path.GetFileName(originalPath));
        writtenPaths.Add(AssemblyNameReference.Parse(((AssemblyNameReference)assembly.Name).FullName), outputPath);
        assembly.Write(outputPath, parameters);
      }

      return writtenPaths;
    }

    /// <summary>
    /// Gathers non-framework assemblies that need rewriting: those where opening a type or member
    /// changed visibility, and any unsigned assembly, because it will be re-signed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)] private static HashSet<AssemblyDefinition> CollectChangedAssemblies(DYruMyXnbNjXCV7NC9.AssemblyFilter filter, List<TypeReference> types, List<MemberReference> members) {
      HashSet<AssemblyDefinition> changedAssemblies = new HashSet<AssemblyDefinition>();
      TypeDefinition typeDefinition;
      foreach (TypeReference typeReference in types) {
        typeDefinition = typeReference.Resolve();
        if (!filter.IsFrameworkAssembly(((MemberReference) typeDefinition).Module.Assembly.Name)) {
          if (OpenType(typeDefinition) || !HasPublicKeyToken(((MemberReference) typeDefinition).Module.Assembly.Name)) {
            changedAssemblies.Add(((MemberReference) typeDefinition).Module.Assembly);
          }
        }
      }

      TypeDefinition declaringType;
      AssemblyDefinition assembly;
      bool changed;
      foreach (MemberReference member in members) {
        declaringType = member.DeclaringType.Resolve();
        if (!filter.IsFrameworkAssembly(((MemberReference) declaringType).Module.Assembly.Name)) {
          assembly = ((MemberReference) declaringType).Module.Assembly;
          changed = OpenType(declaringType);
          if (member is PropertyReference) {
            changed |= OpenProperty(((PropertyReference) member).Resolve());
          }
          else if (member is FieldReference) {
            changed |= OpenField(((FieldReference) member).Resolve());
          }
          else if (member is MethodReference) {
            changed |= OpenMethod(((MethodReference) member).Resolve());
          }
          else {
            throw new InvalidOperationException(string.Format(eNNmfDMNt4tvp2nCre.Messages.GetString(2642), member.MetadataToken.TokenType));
          }

          if (changed || !HasPublicKeyToken(assembly.Name)) {
            changedAssemblies.Add(assembly);
          }
        }
      }

      {
        // The set is copied first because AddReferencedAssemblies adds to it, and changing a
        // HashSet while it is being enumerated throws.
        List<AssemblyDefinition> initialAssemblies = new List<AssemblyDefinition>(changedAssemblies);
        foreach (AssemblyDefinition initialAssembly in initialAssemblies) {
          AddReferencedAssemblies(initialAssembly, changedAssemblies);
        }

        // Every collected assembly gets the attribute, including those pulled in only as unsigned
        // references.
        foreach (AssemblyDefinition changedAssembly in changedAssemblies) {
          AddInternalsVisibleTo(changedAssembly);
        }

        return changedAssemblies;
      }
    }

    /// <summary>
    /// Each reference without a public key token is replaced in place by a copy carrying the
    /// configured token. The referenced assembly is added to the set and then handled recursively.
    /// The reference is rewritten before recursing, so on a revisit it no longer lacks a token and
    /// a cycle stops there.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)] private static void AddReferencedAssemblies(AssemblyDefinition assembly, HashSet<AssemblyDefinition> list) {
      DYruMyXnbNjXCV7NC9.AssemblyFilter filter = (DYruMyXnbNjXCV7NC9.AssemblyFilter) assembly.MainModule.AssemblyResolver;
      for (int index = 0; index < assembly.MainModule.AssemblyReferences.Count; index++) {
        AssemblyNameReference reference = assembly.MainModule.AssemblyReferences[index];
        if (!HasPublicKeyToken(reference)) {
          AssemblyDefinition referencedAssembly = filter.Resolve(reference);
          AssemblyNameReference signedReference = AssemblyNameReference.Parse(reference.FullName);
          signedReference.PublicKeyToken = Devart.LinqInsight.Config.Compiler.PublicKeyToken;
          assembly.MainModule.AssemblyReferences[index] = signedReference;
          list.Add(referencedAssembly);
          AddReferencedAssemblies(referencedAssembly, list);
        }
      }
    }

    /// <summary>
    /// Makes every non-public type in the nesting chain NestedFamilyOrAssembly. The outermost
    /// type's visibility is left as it is, but it still counts as changed when that type is not
    /// public.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)] private static bool OpenType(TypeDefinition type) {
      bool changed = false;
      if (((TypeReference)type).IsNested) {
        while (((TypeReference)type).IsNested) {
          if (!type.IsNestedPublic) {
            type.IsNestedFamilyOrAssembly = true;
            changed = true;
          }

          type = type.DeclaringType;
        }
      }

      changed |= !type.IsPublic;
      return changed;
    }

    [MethodImpl(MethodImplOptions.NoInlining)] private static bool OpenProperty(PropertyDefinition property) {
      bool changed = false;
      if (property.GetMethod != null) {
        changed = OpenMethod(property.GetMethod);
      }

      if (property.SetMethod != null) {
        changed |= OpenMethod(property.SetMethod);
      }

      return changed;
    }

    /// <summary>
    /// Private becomes internal and protected becomes protected internal. Any non-public field
    /// returns true, even one that is already internal and is left unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)] private static bool OpenField(FieldDefinition field) {
      if (!field.IsPublic) {
        if (field.IsPrivate) {
          field.IsAssembly = true;
        }

        if (field.IsFamily) {
          field.IsFamilyOrAssembly = true;
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Uses the same rules as OpenField, applied to a method's access flags.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)] private static bool OpenMethod(MethodDefinition method) {
      if (!method.IsPublic) {
        if (method.IsPrivate) {
          method.IsAssembly = true;
        }

        if (method.IsFamily) {
          method.IsFamilyOrAssembly = true;
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Imports the InternalsVisibleTo(string) constructor into the module and adds an
    /// assembly-level attribute whose argument is message 2688.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)] private static void AddInternalsVisibleTo(AssemblyDefinition assembly) {
      ModuleDefinition module = assembly.MainModule;
      Type attributeType = typeof(System.Runtime.CompilerServices.InternalsVisibleToAttribute);
      MethodReference constructor;
      CustomAttribute attribute;
      Type[] parameterTypes = new Type[1];
      parameterTypes[0] = typeof(string);
      constructor = module.Import(attributeType.GetConstructor(parameterTypes));
      attribute = new CustomAttribute(constructor);
      attribute.ConstructorArguments.Add(new CustomAttributeArgument(assembly.MainModule.TypeSystem.String, eNNmfDMNt4tvp2nCre.Messages.GetString(2688)));
      assembly.CustomAttributes.Add(attribute);
    }

    /// <summary>
    /// A null or empty token both count as unsigned.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)] private static bool HasPublicKeyToken(AssemblyNameReference reference) {
      return reference.PublicKeyToken != null && reference.PublicKeyToken.Length > 0;
    }
  }
}
