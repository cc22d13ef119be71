/*
 * Decides whether a type name must be written with its namespace when it is inserted into a
 * compile unit. Both overloads get the target namespace, one from a dotted full name and one from
 * a MemberReferenceSpec, and pass it to one helper. That helper qualifies the name when the
 * namespace is not imported, or when a same-named class in the compile unit is also in scope.
 */
using System.Collections.Generic;
using APIUpdater.Framework.Configuration;
using Boo.Lang.Compiler.Ast;

namespace BooUpdater
{
    public static class StringExtensions

    {
        public static string QualifyAsRequired(this string typeName, string typeWithTargetNamespace,
                                               ISet<string> namespacesInScope, CompileUnit compileUnit)
        {
            // The namespace is everything before the last dot: "A.B.Foo" gives "A.B". A name
            // without a dot is returned unqualified.
            int lastDotIndex = typeWithTargetNamespace.LastIndexOf('.');
            if (lastDotIndex == -1)
                return typeName;

            string nextNamespace = typeWithTargetNamespace.Substring(0, lastDotIndex);
            return QualifyAsRequiredInternal(typeName, nextNamespace, namespacesInScope, compileUnit);
        }

        public static string QualifyAsRequired(this string typeName, MemberReferenceSpec typeWithTargetNamespace,
                                               ISet<string> namespacesInScope, CompileUnit compileUnit)
        {
            return QualifyAsRequiredInternal(typeName, typeWithTargetNamespace.Namespace,
                                             namespacesInScope, compileUnit);
        }

        private static string QualifyAsRequiredInternal(string typeName,
                                                        string @namespace,
                                                        ISet<string> namespacesInScope,
                                                        CompileUnit compileUnit)
        {
            if (!namespacesInScope.Contains(@namespace))
                return @namespace + "." + typeName;

            // With the namespace imported, a class of the same simple name that the compile unit
            // defines under an imported namespace or no namespace would clash, so the name is
            // qualified.
            var finder = new TypeDefinitionFinder(typeName);
            compileUnit.Accept(finder);

            return finder.IsInScope(namespacesInScope) ? @namespace + "." + typeName : typeName;
        }
    }
}
