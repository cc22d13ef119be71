// Stand-in for the Boo compiler's AST visitors: each On... method visits the node's children in
// source order, and a visitor overrides the ones it needs.
using System.Collections.Generic;

namespace Boo.Lang.Compiler.Ast
{
	public class DepthFirstVisitor
	{
		public virtual void OnCompileUnit(CompileUnit node)
		{
			Visit(node.Modules);
		}

		public virtual void OnModule(Module node)
		{
			Visit(node.Members);
		}

		public virtual void OnClassDefinition(ClassDefinition node)
		{
			Visit(node.Members);
		}

		public virtual void OnField(Field node)
		{
			Visit(node.Type);
		}

		public virtual void OnProperty(Property node)
		{
			Visit(node.Type);
		}

		public virtual void OnMethod(Method node)
		{
			Visit(node.Parameters);
			Visit(node.ReturnType);
			Visit(node.Locals);
			Visit(node.Body);
		}

		public virtual void OnParameterDeclaration(ParameterDeclaration node)
		{
			Visit(node.Type);
		}

		public virtual void OnLocal(Local node)
		{
		}

		public virtual void OnStatement(Statement node)
		{
			Visit(node.Expression);
		}

		public virtual void OnMethodInvocationExpression(MethodInvocationExpression node)
		{
			Visit(node.Target);
			Visit(node.Arguments);
		}

		public virtual void OnMemberReferenceExpression(MemberReferenceExpression node)
		{
			Visit(node.Target);
		}

		public virtual void OnReferenceExpression(ReferenceExpression node)
		{
		}

		public virtual void OnStringLiteralExpression(StringLiteralExpression node)
		{
		}

		public virtual void OnSimpleTypeReference(SimpleTypeReference node)
		{
		}

		protected void Visit(Node node)
		{
			if (node != null)
				node.Accept(this);
		}

		protected void Visit<T>(IEnumerable<T> nodes) where T : Node
		{
			foreach (var node in nodes)
				node.Accept(this);
		}
	}

	/// <summary>
	/// The same walk, for visitors that only look.
	/// </summary>
	public class FastDepthFirstVisitor : DepthFirstVisitor
	{
	}
}
