/*
 * Widens access to non-public types and members by editing assemblies in memory with Mono.Cecil,
 * writes the edited copies to an output directory, and returns a list of assembly paths.
 * CollectAssemblyPaths first gathers the references visible from each member's declaring type and
 * its base types. CollectAssembliesToExpose then edits access, gives unsigned references a public
 * key token and adds InternalsVisibleTo. WriteAssemblies saves the results, and a reference uses
 * its written path in preference to the resolver's.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Mono.Cecil;
using Devart.LinqInsight.Config;

namespace AssemblyExposure
{
    static class AssemblyPublicizer
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
    	internal static List<string> CollectAssemblyPaths(AssemblyDefinition assembly,List<TypeReference> types,List<MemberReference> members, string outputDirectory)
		{
			// CollectReferences reads the assemblies' reference lists before
			// CollectAssembliesToExpose replaces unsigned entries in them.
			List<AssemblyNameReference> references=CollectReferences((lVPDaOwPc7qnEB0rRN.AssemblyLoader)c(assembly), assembly.MainModule.Runtime, members);

			var resolver = (lVPDaOwPc7qnEB0rRN.AssemblyLoader)c(assembly);
			var writtenPaths = WriteAssemblies(CollectAssembliesToExpose(resolver, types, members), resolver, outputDirectory);
			List<string> paths =new List<string>();
			bool firstFound=false;
			bool secondFound=false;
			foreach (var reference in references)
			{
				// References with this looked-up name are left out of the result entirely.
				if (reference.Name != StringLookup.ResourceStrings.D9ba2nRvkd(1680))
				{
					// Each flag records, case-insensitively, whether one specific name was seen;
					// after the loop a fixed entry is appended for each name that never appeared,
					// so the list always covers both.
					firstFound|=reference.Name.Equals(StringLookup.ResourceStrings.D9ba2nRvkd(1700),StringComparison.OrdinalIgnoreCase);
					secondFound|=reference.Name.Equals(StringLookup.ResourceStrings.D9ba2nRvkd(1726),StringComparison.OrdinalIgnoreCase);
                    string path;
					if (!writtenPaths.TryGetValue(reference, out path))
					{
						// Assemblies that were not rewritten keep the path the resolver reports
						// for them.
						path=resolver.avixKMqx9(reference);
					}
					if (System.IO.File.Exists(path))
					{
						paths.Add(path);
					}
					else
					{
						// With no file at that path, the reference name plus a looked-up suffix is
						// added instead, so every kept reference yields exactly one entry.
						paths.Add(reference.Name+StringLookup.ResourceStrings.D9ba2nRvkd(24));
					}
				}
			}
			if (!firstFound)
			{
				paths.Add(StringLookup.ResourceStrings.D9ba2nRvkd(1752));
			}
			if (!secondFound)
			{
				paths.Add(StringLookup.ResourceStrings.D9ba2nRvkd(1786));
			}
			return paths;
		}
		
		/// <summary>
		/// The caller's cast to lVPDaOwPc7qnEB0rRN.AssemblyLoader throws InvalidCastException if
		/// the module uses any other resolver type.
		/// </summary>
		private static object c(AssemblyDefinition assembly)
		{
			return assembly.MainModule.AssemblyResolver;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
    	private static List<AssemblyNameReference> CollectReferences(lVPDaOwPc7qnEB0rRN.AssemblyLoader resolver, TargetRuntime runtime,List<MemberReference> members)
		{
			// visited ensures each owning assembly's reference list is copied once even when many
			// members share it; byFullName keeps one reference per full name, the last one seen
			// winning.
			HashSet<string> visited =new HashSet<string>();
			Dictionary<string,AssemblyNameReference> byFullName=new Dictionary<string,AssemblyNameReference>();
			foreach (var member in members)
			{
				// Walks from the declaring type up the base-type chain; the break stops the walk
				// at the root type, before Resolve would be called on a null BaseType.
				for (TypeDefinition type=member.DeclaringType.Resolve(); type!=null; type=type.BaseType.Resolve())
				{
					var owner=type.Module.Assembly;
					if (visited.Add(owner.FullName))
					{
						byFullName[owner.FullName]=owner.Name;
						foreach (var reference in owner.MainModule.AssemblyReferences)
						{
							byFullName[reference.FullName]=reference;
						}
					}
					if (type.BaseType==null)
					{
						break;
					}
				}
			}
			
			var names=new HashSet<string>();
			List<AssemblyNameReference> result=new List<AssemblyNameReference>();
			// Passes run from the module's runtime value down to zero. A reference is taken in the
			// pass matching its ur3owb61i value, or in the first pass if P19UPn3yC returns false.
			// names keeps the first reference per simple name, so with runtime 3 and two
			// references named X at versions 1 and 3, the version-3 one is kept.
			for (int version=(int)runtime; version>=0; version--)
			{
                foreach (var reference in byFullName.Values)
				{
					if (!lVPDaOwPc7qnEB0rRN.AssemblyLoader.P19UPn3yC(reference) || 
					    (int)lVPDaOwPc7qnEB0rRN.AssemblyLoader.ur3owb61i(reference) == version)
					{
						if (names.Add(reference.Name))
						{
							if (resolver.oHYGU2w4f(reference))
							{
								result.Add(reference);
							}
							else
							{
								// A fresh reference parsed from the full name is detached from the
								// original module's metadata.
								result.Add(AssemblyNameReference.Parse(reference.FullName));
							}
						}
					}
				}
			}
			return result;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Dictionary<AssemblyNameReference, string> WriteAssemblies(HashSet<AssemblyDefinition> assemblies,lVPDaOwPc7qnEB0rRN.AssemblyLoader resolver,string outputDirectory)
		{
			// The loader's comparer lets references gathered by CollectReferences find these
			// entries even though they are different objects.
			Dictionary<AssemblyNameReference, string> paths=new Dictionary<AssemblyNameReference, string>(assemblies.Count, lVPDaOwPc7qnEB0rRN.AssemblyLoader.suGjxuWso0Kx8D0AMZ.kJcGyV5Nnv);
			// The key file is read even when every assembly already has a token, so it must exist
			// or ReadAllBytes throws.
			System.Reflection.StrongNameKeyPair keyPair = new System.Reflection.StrongNameKeyPair(System.IO.File.ReadAllBytes(Compiler.KeyFilePath));
			WriterParameters parameters=new WriterParameters();
			parameters.WriteSymbols=true;
			foreach (AssemblyDefinition assembly in assemblies)
			{
                // parameters is shared across iterations, so the key pair must be set on every
                // pass: already-tokened assemblies are written unsigned, the rest are signed with
                // the shared key.
                if (HasPublicKeyToken(assembly.Name))
                {
                    parameters.StrongNameKeyPair = null;
                }
                else
                {
                    parameters.StrongNameKeyPair = keyPair;
                }
				string originalPath = resolver.avixKMqx9(assembly.Name);
				string targetPath = Path.Combine(outputDirectory, Path.GetFileName(originalPath));
				paths.Add(AssemblyNameReference.Parse(assembly.Name.FullName),targetPath);
				assembly.Write(targetPath, parameters);
			}
			return paths;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static HashSet<AssemblyDefinition> CollectAssembliesToExpose(lVPDaOwPc7qnEB0rRN.AssemblyLoader resolver,List<TypeReference> types,List<MemberReference> members)
		{
			HashSet<AssemblyDefinition> result = new HashSet<AssemblyDefinition>();
			foreach (var typeReference in types)
			{
				TypeDefinition type=typeReference.Resolve();
				// Assemblies for which oHYGU2w4f returns true are left unedited.
				if (!resolver.oHYGU2w4f(type.Module.Assembly.Name))
				{
					// ExposeType runs first, so its edits happen even for unsigned assemblies; an
					// assembly is kept if anything changed or if it has no token and must be
					// signed.
					if (ExposeType(type) || !HasPublicKeyToken(type.Module.Assembly.Name))
					{
						result.Add(type.Module.Assembly);
					}
				}
			}
			foreach (var member in members)
			{
				TypeDefinition declaringType = member.DeclaringType.Resolve();
                if (!resolver.oHYGU2w4f(declaringType.Module.Assembly.Name))
				{
					var owner = declaringType.Module.Assembly;
                    bool changed = ExposeType(declaringType);
                    if (member is PropertyReference)
					{
                        changed |= ExposeProperty(((PropertyReference)member).Resolve());
                    }
					else if (member is FieldReference)
					{
                        changed |= ExposeField(((FieldReference)member).Resolve());
                    }
					else if (member is MethodReference)
					{
                        changed |= ExposeMethod(((MethodReference)member).Resolve());
                    }
					else
					{
                        // Any other member kind, such as an event, throws with its token type in
                        // the message.
                        throw new InvalidOperationException(String.Format(StringLookup.ResourceStrings.D9ba2nRvkd(1820), member.MetadataToken.TokenType));
                    }
                    if (changed || !HasPublicKeyToken(owner.Name))
                    {
						result.Add(owner);
					}
				}
			}
			
			// A copy is iterated because RedirectUnsignedReferences adds to result.
			foreach (var assembly in new List<AssemblyDefinition>(result))
			{
				RedirectUnsignedReferences(assembly, result);
			}
			
			// Assemblies pulled in by redirection also get the attribute; each assembly is visited
			// once here.
			foreach (var assembly in result)
			{
				AddInternalsVisibleTo(assembly);
			}
			return result;
		}
		
		// recursive
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RedirectUnsignedReferences(AssemblyDefinition assembly, HashSet<AssemblyDefinition> collected)
		{
			var resolver = (lVPDaOwPc7qnEB0rRN.AssemblyLoader)c(assembly);
			
			for (int index = 0; index < assembly.MainModule.AssemblyReferences.Count; index++)
			{
				var reference = assembly.MainModule.AssemblyReferences[index];
                // An unsigned reference is replaced by a parsed copy carrying
                // Compiler.PublicKeyToken, and the assembly it resolves to is collected and
                // processed recursively so its own unsigned references are treated the same way.
                if (!HasPublicKeyToken(reference))
                {
                    var referenced=resolver.Resolve(reference);
					var signedReference = AssemblyNameReference.Parse(reference.FullName);
					signedReference.PublicKeyToken=Compiler.PublicKeyToken;
					assembly.MainModule.AssemblyReferences[index]=signedReference;
					collected.Add(referenced);
					RedirectUnsignedReferences(referenced, collected);
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ExposeType(TypeDefinition type)
		{
			bool changed = false;
			// Each non-public level of the nesting chain becomes family-or-assembly; for public
			// class A containing private class B, B is changed and true is returned.
			if (type.IsNested)
			{
				for (; type.IsNested; type=type.DeclaringType)
				{
					if (!type.IsNestedPublic)
					{
						type.IsNestedFamilyOrAssembly=true;
						changed=true;
					}
				}
			}
			// After the loop type is the outermost type; if it is not public that counts as a
			// change, though it is left unedited.
			changed|=!type.IsPublic;
			return changed;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ExposeProperty(PropertyDefinition property)
		{
			bool changed = false;
			// Both accessors are processed; the result is true if either was widened.
			if ((object)property.GetMethod != null)
			{
				changed=ExposeMethod(property.GetMethod);
			}
			if ((object)property.SetMethod != null)
			{
				changed|=ExposeMethod(property.SetMethod);
			}
			return changed;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ExposeField(FieldDefinition field)
		{
			// Private becomes internal and protected becomes protected internal; other non-public
			// access, such as internal, is left as is but still reported as a change, so the
			// assembly is still collected.
			if (!field.IsPublic)
			{
				if (field.IsPrivate)
				{
					field.IsAssembly=true;
				}
				if (field.IsFamily)
				{
					field.IsFamilyOrAssembly=true;
				}
				return true;
			}
			return false;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		static bool ExposeMethod(MethodDefinition method)
		{
			// Same rules as ExposeField.
			if (!method.IsPublic)
			{
				if (method.IsPrivate)
				{
					method.IsAssembly=true;
				}
				if (method.IsFamily)
				{
					method.IsFamilyOrAssembly=true;
				}
				return true;
			}
			return false;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AddInternalsVisibleTo(AssemblyDefinition assembly)
		{
			var attribute = new CustomAttribute(assembly.MainModule.Import(typeof(System.Runtime.CompilerServices.InternalsVisibleToAttribute).GetConstructor(new Type[] { typeof(string) })));
			// The friend assembly name is a looked-up string.
			attribute.ConstructorArguments.Add(new CustomAttributeArgument(assembly.MainModule.TypeSystem.String, StringLookup.ResourceStrings.D9ba2nRvkd(1866)));
			assembly.CustomAttributes.Add(attribute);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool HasPublicKeyToken(AssemblyNameReference reference)
		{
			// A null token and an empty token both count as unsigned.
			return reference.PublicKeyToken != null && reference.PublicKeyToken.Length != 0;
		}
    }
}
