/*
 * Walks a compile unit looking for a class definition whose simple name matches the given name. If
 * several classes match, the last one visited is kept.
 */
using System.Collections.Generic;
using Boo.Lang.Compiler.Ast;

namespace BooUpdater
{
    public class TypeDefinitionFinder : FastDepthFirstVisitor
    {
        private readonly string typeSimpleName;
        private TypeDefinition type;

        public TypeDefinitionFinder(string typeSimpleName)
        {
            this.typeSimpleName = typeSimpleName;
        }

        public TypeDefinition Type
        {
            get { return type; }
            private set { type = value; }
        }

        /// <summary>
        /// Returns false when no class matched, and true for a class outside any namespace or one
        /// whose enclosing namespace name is among the given imports.
        /// </summary>
        public bool IsInScope(ISet<string> imports)
        {
            if (Type == null)
                return false;
            return Type.EnclosingNamespace == null || imports.Contains(Type.EnclosingNamespace.Name);
        }

        public override void OnClassDefinition(ClassDefinition node)
        {
            if (typeSimpleName == node.Name)
                Type = node;
        }
    }
}
