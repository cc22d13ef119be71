using Boo.Lang.Compiler.Ast;

namespace BooUpdater
{
	/// <summary>
	/// Finds the leftmost node of a dotted or called expression, "a" in "a.b().c"; a node with no
	/// target is its own root.
	/// </summary>
	public class RootReferenceExtractor : DepthFirstVisitor
	{
		public Node Root { get; private set; }

		public LexicalInfo LexicalInfo
		{
			get { return Root.LexicalInfo; }
		}

		public override void OnMemberReferenceExpression(MemberReferenceExpression node)
		{
			node.Target.Accept(this);
		}

		public override void OnMethodInvocationExpression(MethodInvocationExpression node)
		{
			node.Target.Accept(this);
		}

		public override void OnReferenceExpression(ReferenceExpression node)
		{
			Root = node;
		}

		public override void OnStringLiteralExpression(StringLiteralExpression node)
		{
			Root = node;
		}

		public override void OnSimpleTypeReference(SimpleTypeReference node)
		{
			Root = node;
		}
	}
}
