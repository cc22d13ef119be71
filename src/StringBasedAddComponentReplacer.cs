/*
 * Rewrites calls to configured string-based methods that take one argument. After the call's
 * children are visited, ConfigFor matches the call's target entity against the configured methods.
 * A call carrying a resolved type-name annotation becomes a generic call with no arguments; any
 * other matching call is reshaped into a call on the runtime helper class. All edits are recorded
 * on UpdateCollector as source ranges and positions.
 */
using System.Linq;
using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Core.Replacements;
using APIUpdater.Framework.Util;
using Boo.Lang.Compiler.Ast;

namespace BooUpdater
{
    public class StringBasedAddComponentReplacer : ReplacingAstVisitor
    {
        public StringBasedAddComponentReplacer(BooUpdateContext context) : base(context)
        {
        }

        public override void OnMethodInvocationExpression(MethodInvocationExpression node)
        {
            // Children are visited first, so calls nested in the receiver or argument are handled
            // before this one.
            base.OnMethodInvocationExpression(node);

            var config = ConfigFor(node);
            // Only calls with exactly one argument are rewritten; others are left alone even when
            // their method is configured.
            if (config == null || node.Arguments.Count() != 1)
                return;

            // The resolved path takes precedence; the helper-call rewrite runs only when no
            // type-name annotation is present.
            if (UpdateResolvedComponentType(node, config))
                return;

            UpdateUnresolvedComponentType(node);
        }

        private void UpdateUnresolvedComponentType(MethodInvocationExpression node)
        {
            var arg0 = node.Arguments.Single();
            // For a bare reference with no member access the receiver is the target itself;
            // otherwise it is the expression before the member name.
            var target = node.Target as MemberReferenceExpression;

            var receiver = target == null ? node.Target : target.Target;
            // The root reference found by RootReferenceExtractor on the target marks where the
            // helper class name is inserted.
            var rootExtractor = new RootReferenceExtractor();
            node.Target.Accept(rootExtractor);
            Node root = rootExtractor.Root;

            // For UnityScript, a constructor-invocation receiver moves the insertion point up to
            // the root's parent node.
            if (BooUpdater.UpdatingUnityScript && receiver.IsCtorInvocation())
            {
                root = root.ParentNode;
            }

            // The receiver counts as a constructor invocation only when it is a
            // ConstructorInvocationExpression, is the root itself, and starts at the same lexical
            // position as the whole target.
            var isCtorInvocation = receiver.NodeType == NodeType.ConstructorInvocationExpression && receiver == root &&
                                   receiver.LexicalInfo == node.Target.LexicalInfo;

            // A dot is appended to the helper class name only in the constructor case.
            UpdateCollector.Insert(root.SourcePosition(), ScriptUpdatingConstants.RuntimeHelperClass.FullName + (isCtorInvocation ? "." : ""), root.LexicalInfo);
            if (isCtorInvocation)
            {
                // In the constructor case the receiver text stays in place, and the current
                // instance ("this" for UnityScript, "self" otherwise) becomes the first argument.
                UpdateCollector.Insert(arg0.SourcePosition(),
                                  BooUpdater.UpdatingUnityScript ? "this" : "self",
                                  arg0.LexicalInfo);
            }
            else
            {
                // Receiver text runs from the root's column to the receiver's end column; e.g. a
                // root at column 9 and a receiver ending at column 21 give 12 characters. Because
                // the length is a column difference, the range is taken as lying on one line.
                var sourceLength = receiver.EndSourceLocation.Column - root.LexicalInfo.Column;
                // The receiver text is moved to the argument position, so it becomes the helper
                // call's first argument.
                UpdateCollector.Move(root.LexicalInfo.SourceRangeWithLength(sourceLength), arg0.SourcePosition(), arg0.LexicalInfo);
            }
            // This is recorded after the move or insertion at the same position, and puts the
            // root's lexical info, quoted, between the first argument and the original argument.
            UpdateCollector.Insert(arg0.SourcePosition(), ", \"" + root.LexicalInfo + "\", ", arg0.LexicalInfo);
        }

        /// <summary>
        /// Returns false and records nothing when the annotation is missing; otherwise it replaces
        /// everything from the target's start to the call's end.
        /// </summary>
        private bool UpdateResolvedComponentType(MethodInvocationExpression node,
                                                 StringBasedMethodReplacerConfig config)
        {
            if (!node.ContainsAnnotation(ResolvedTypeNameLiteralAnnotation.Key))
                return false;
            ResolvedTypeNameLiteralAnnotation typeNameLiteral =
                (ResolvedTypeNameLiteralAnnotation) node[ResolvedTypeNameLiteralAnnotation.Key];

            string type = MinimalTypeNameFor(typeNameLiteral.Entity);
            string methodName = config.Source.MemberName;
            // E.g. a target at column 5 and a call ending at column 30 replace 25 columns,
            // including the original argument list.
            var sourceLength = node.EndSourceLocation.Column - node.Target.LexicalInfo.Column;
            UpdateCollector.Replace(node.Target.LexicalInfo.SourceRangeWithLength(sourceLength),
                              GenericMethodSyntaxFor(methodName, type) + "()",
                              node.Target.LexicalInfo);
            return true;
        }

        /// <summary>
        /// Qualifies the entity's simple name with its namespace only when imports or a same-named
        /// class in the compile unit require it.
        /// </summary>
        private string MinimalTypeNameFor(Boo.Lang.Compiler.TypeSystem.IEntity entity)
        {
            return entity.Name.QualifyAsRequired(entity.FullName, Imports, Context.CompileUnit);
        }

        /// <summary>
        /// A bare ReferenceExpression is matched by its entity, and a member access only when its
        /// entity is external; other targets give null. SingleOrDefault throws if more than one
        /// configuration matches.
        /// </summary>
        private StringBasedMethodReplacerConfig ConfigFor(MethodInvocationExpression node)
        {
            var target = node.Target as MemberReferenceExpression;
            if (target == null)
            {
                var targetReference = node.Target as ReferenceExpression;
                if (targetReference == null)
                    return null;


                MemberReferenceSpec other = targetReference.Entity.AsReferenceSpec();
                return
                    Configuration.StringBasedMethodsToReplace.SingleOrDefault(
                        c => c.Matches(other));
            }

            var entity = target.Entity as Boo.Lang.Compiler.TypeSystem.IExternalEntity;
            if (entity == null)
                return null;

            var candidateEntity = entity.AsReferenceSpec();
            return
                Configuration.StringBasedMethodsToReplace.SingleOrDefault(c => c.Matches(candidateEntity));
        }

        /// <summary>
        /// Builds Boo generic syntax, e.g. "Add" and "Foo" give "Add[of Foo]"; it is virtual so a
        /// subclass can emit another syntax.
        /// </summary>
        protected virtual string GenericMethodSyntaxFor(string methodName, string typeName)
        {
            return methodName + "[of " + typeName + "]";
        }
    }
}
