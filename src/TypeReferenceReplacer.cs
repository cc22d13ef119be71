/*
 * Replaces references to configured types with the target type names. Simple type references,
 * member references and plain references are checked after their children are visited. Typed
 * locals are handled through a source span stored as an annotation. A match in
 * Configuration.TypesToReplace leads to one UpdateCollector.Replace with the target name,
 * qualified only where imports or clashing class names require it.
 */
using System.Linq;
using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Core.Replacements;
using APIUpdater.Framework.Util;
using Boo.Lang.Compiler.Ast;
using Boo.Lang.Compiler.TypeSystem.Internal;
using Boo.Lang.Compiler.TypeSystem.Reflection;

namespace BooUpdater
{
    internal class TypeReferenceReplacer : ReplacingAstVisitor
    {
        public TypeReferenceReplacer(BooUpdateContext context) : base(context)
        {
        }

        public override void OnSimpleTypeReference(SimpleTypeReference node)
        {
            base.OnSimpleTypeReference(node);
            ApplyPotentialTypeReferenceReplacements(node);
        }

        public override void OnMemberReferenceExpression(MemberReferenceExpression node)
        {
            base.OnMemberReferenceExpression(node);
            ApplyPotentialTypeReferenceReplacements(node);
        }

        public override void OnReferenceExpression(ReferenceExpression node)
        {
            base.OnReferenceExpression(node);
            ApplyPotentialTypeReferenceReplacements(node);
        }

        public override void OnLocal(Local node)
        {
            base.OnLocal(node);
            // The local uses itself as the annotation key. The stored TokenSourceLocation gives
            // the span of its written type, and locals without it are skipped.
            if (!node.ContainsAnnotation(node))
                return;

            if (node.Entity == null) return;
            
            // The entity is cast directly to InternalLocal, so an entity of any other kind throws
            // here.
            var internalLocal = (InternalLocal) node.Entity;
            var other = internalLocal.Type.AsReferenceSpec();
            if (other == null) return;
            
            // SingleOrDefault throws if more than one configuration matches the type.
            var ttr = Configuration.TypesToReplace.SingleOrDefault(c => c.Matches(other));
            if (ttr == null) return;

            var typeLocation = (TokenSourceLocation) node[node];
            
            UpdateCollector.Replace(
                new SourceRange(typeLocation.Start.SourcePosition(), typeLocation.End.SourcePosition()),
                ttr.Target.TypeName.QualifyAsRequired(ttr.Target, Imports, Context.CompileUnit),
                 node.LexicalInfo);
        }

        private void ApplyPotentialTypeReferenceReplacements(Node node)
        {
            if (node.Entity == null)
                return;

            // Nodes flagged as inferred element types are skipped even when their entity matches.
            if (node.IsInferredElementType())
                return;

            // Falls back to a value-type instantiation when the entity yields no spec.
            MemberReferenceSpec other = node.Entity.AsReferenceSpec() ?? CheckValueTypeInstantiation(node);
            if (other == null)
                return;

            TypeReferenceUpdateConfig ttr = Configuration.TypesToReplace.SingleOrDefault(c => c.Matches(other));
            if (ttr == null)
                return;

            // The replaced range runs from the start of the root reference found under this node
            // to this node's end.
            var rootReference = new RootReferenceExtractor();
            node.Accept(rootReference);

            UpdateCollector.Replace(
                new SourceRange(rootReference.LexicalInfo.SourcePosition(), node.EndSourceLocation.SourcePosition()),
                ttr.Target.TypeName.QualifyAsRequired(ttr.Target, Imports, Context.CompileUnit),
                node.LexicalInfo);
        }

        /// <summary>
        /// Builds a spec from the instantiated value type's namespace and name, adding its
        /// declaring type's name for a nested type and null otherwise. Returns null when the node
        /// is not a value-type instantiation.
        /// </summary>
        private static MemberReferenceSpec CheckValueTypeInstantiation(Node node)
        {
            ExternalType valueTypeInstantiation = node.ValueTypeInstantiation();
            if (valueTypeInstantiation == null)
                return null;

            return Utils.MemberReferenceSpecFor(valueTypeInstantiation.ActualType.Namespace, valueTypeInstantiation.ActualType.Name, valueTypeInstantiation.ActualType.DeclaringType != null ? valueTypeInstantiation.ActualType.DeclaringType.Name : null);
        }
    }
}
