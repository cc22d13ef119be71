// Stand-in for the Boo compiler's AST (no registry serves Boo): no parser, only the nodes that the
// updater reads. The caller builds the compile unit with them, as the compiler would have.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Boo.Lang.Compiler.TypeSystem;

namespace Boo.Lang.Compiler.Ast
{
	public enum NodeType
	{
		BoolLiteralExpression, DoubleLiteralExpression, IntegerLiteralExpression, RELiteralExpression,
		StringLiteralExpression, TimeSpanLiteralExpression, ConstructorInvocationExpression,
		ReferenceExpression, MemberReferenceExpression, MethodInvocationExpression, SimpleTypeReference,
		Local, Method, ParameterDeclaration, Field, Property, ClassDefinition, NamespaceDeclaration,
		Module, Import, CompileUnit, Statement
	}

	public class SourceLocation
	{
		public SourceLocation(int line, int column)
		{
			Line = line;
			Column = column;
		}

		public int Line { get; private set; }
		public int Column { get; private set; }
		public bool IsValid { get { return Line > 0 && Column > 0; } }
	}

	public class LexicalInfo : SourceLocation
	{
		public LexicalInfo(string fileName, int line, int column) : base(line, column)
		{
			FileName = fileName;
		}

		public string FileName { get; private set; }

		public override string ToString()
		{
			return FileName + "(" + Line + "," + Column + ")";
		}
	}

	public abstract class Node
	{
		private readonly Dictionary<object, object> annotations = new Dictionary<object, object>();

		protected Node()
		{
			LexicalInfo = new LexicalInfo(null, -1, -1);
			EndSourceLocation = new SourceLocation(-1, -1);
		}

		public LexicalInfo LexicalInfo { get; set; }

		/// <summary>
		/// Position of the node's last character; invalid where the compiler inferred the node.
		/// </summary>
		public SourceLocation EndSourceLocation { get; set; }

		public Node ParentNode { get; internal set; }
		public IEntity Entity { get; set; }
		public NodeType NodeType { get { return (NodeType) Enum.Parse(typeof(NodeType), GetType().Name); } }

		public object this[object key]
		{
			// A key that was never set throws KeyNotFoundException in this stub, unlike Boo, whose
			// annotation lookup gives null; call ContainsAnnotation first.
			get { return annotations[key]; }
			set { annotations[key] = value; }
		}

		public bool ContainsAnnotation(object key)
		{
			return annotations.ContainsKey(key);
		}

		public T FindParent<T>() where T : Node
		{
			for (var parent = ParentNode; parent != null; parent = parent.ParentNode)
				if (parent is T)
					return (T) parent;
			return null;
		}

		/// <summary>
		/// Imports and namespace declarations have nothing that a visitor looks into.
		/// </summary>
		public virtual void Accept(DepthFirstVisitor visitor)
		{
		}

		protected T Adopt<T>(T child) where T : Node
		{
			if (child != null)
				child.ParentNode = this;
			return child;
		}
	}

	/// <summary>
	/// Sets the parent of each node that is put into it.
	/// </summary>
	public class NodeCollection<T> : Collection<T> where T : Node
	{
		private readonly Node parent;

		public NodeCollection(Node parent)
		{
			this.parent = parent;
		}

		protected override void InsertItem(int index, T item)
		{
			item.ParentNode = parent;
			base.InsertItem(index, item);
		}
	}

	public abstract class Expression : Node
	{
		public IType ExpressionType { get; set; }
	}

	public class ReferenceExpression : Expression
	{
		public ReferenceExpression(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public override void Accept(DepthFirstVisitor visitor)
		{
			visitor.OnReferenceExpression(this);
		}
	}

	/// <summary>
	/// Its LexicalInfo is the position of the member's name, after the dot.
	/// </summary>
	public class MemberReferenceExpression : ReferenceExpression
	{
		public MemberReferenceExpression(Expression target, string name) : base(name)
		{
			Target = Adopt(target);
		}

		public Expression Target { get; private set; }

		public override void Accept(DepthFirstVisitor visitor)
		{
			visitor.OnMemberReferenceExpression(this);
		}
	}

	public class MethodInvocationExpression : Expression
	{
		public MethodInvocationExpression(Expression target, params Expression[] arguments)
		{
			Target = Adopt(target);
			Arguments = new NodeCollection<Expression>(this);
			foreach (var argument in arguments)
				Arguments.Add(argument);
		}

		public Expression Target { get; private set; }
		public NodeCollection<Expression> Arguments { get; private set; }

		public override void Accept(DepthFirstVisitor visitor)
		{
			visitor.OnMethodInvocationExpression(this);
		}
	}

	public class StringLiteralExpression : Expression
	{
		public StringLiteralExpression(string value)
		{
			Value = value;
		}

		public string Value { get; private set; }

		public override void Accept(DepthFirstVisitor visitor)
		{
			visitor.OnStringLiteralExpression(this);
		}
	}

	public abstract class TypeReference : Node
	{
	}

	/// <summary>
	/// A type's name as written, simple or qualified.
	/// </summary>
	public class SimpleTypeReference : TypeReference
	{
		public SimpleTypeReference(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public override void Accept(DepthFirstVisitor visitor)
		{
			visitor.OnSimpleTypeReference(this);
		}
	}

	/// <summary>
	/// An expression that stands as a statement of a method's body.
	/// </summary>
	public class Statement : Node
	{
		/// <summary>
		/// Boo's own Statement is abstract and keeps an expression used as a statement in
		/// ExpressionStatement; this stub's concrete Statement holds the expression directly.
		/// </summary>
		public Statement(Expression expression)
		{
			Expression = Adopt(expression);
		}

		public Expression Expression { get; private set; }

		public override void Accept(DepthFirstVisitor visitor)
		{
			visitor.OnStatement(this);
		}
	}

	/// <summary>
	/// A method's local; its LexicalInfo is the position of its name where it is declared.
	/// </summary>
	public class Local : Node
	{
		public Local(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public override void Accept(DepthFirstVisitor visitor)
		{
			visitor.OnLocal(this);
		}
	}

	public class ParameterDeclaration : Node
	{
		public ParameterDeclaration(string name, TypeReference type)
		{
			Name = name;
			Type = Adopt(type);
		}

		public string Name { get; private set; }
		public TypeReference Type { get; private set; }

		public override void Accept(DepthFirstVisitor visitor)
		{
			visitor.OnParameterDeclaration(this);
		}
	}

	public class Field : Node
	{
		public Field(string name, TypeReference type)
		{
			Name = name;
			Type = Adopt(type);
		}

		public string Name { get; private set; }
		public TypeReference Type { get; private set; }

		public override void Accept(DepthFirstVisitor visitor)
		{
			visitor.OnField(this);
		}
	}

	public class Property : Node
	{
		public Property(string name, TypeReference type)
		{
			Name = name;
			Type = Adopt(type);
		}

		public string Name { get; private set; }
		public TypeReference Type { get; private set; }

		public override void Accept(DepthFirstVisitor visitor)
		{
			visitor.OnProperty(this);
		}
	}

	public class Method : Node
	{
		public Method(string name, TypeReference returnType)
		{
			Name = name;
			ReturnType = Adopt(returnType);
			Parameters = new NodeCollection<ParameterDeclaration>(this);
			Locals = new NodeCollection<Local>(this);
			Body = new NodeCollection<Statement>(this);
		}

		public string Name { get; private set; }
		public TypeReference ReturnType { get; private set; }
		public NodeCollection<ParameterDeclaration> Parameters { get; private set; }
		public NodeCollection<Local> Locals { get; private set; }
		public NodeCollection<Statement> Body { get; private set; }
		public TypeDefinition DeclaringType { get { return ParentNode as TypeDefinition; } }

		public override void Accept(DepthFirstVisitor visitor)
		{
			visitor.OnMethod(this);
		}
	}

	public abstract class TypeDefinition : Node
	{
		protected TypeDefinition(string name)
		{
			Name = name;
			Members = new NodeCollection<Node>(this);
		}

		public string Name { get; private set; }
		public NodeCollection<Node> Members { get; private set; }

		public NamespaceDeclaration EnclosingNamespace
		{
			get
			{
				var module = FindParent<Module>();
				return module == null ? null : module.Namespace;
			}
		}

		/// <summary>
		/// A nested type's full name is its declaring type's, then its own: "Ns.Outer.Inner".
		/// </summary>
		public string FullName
		{
			get
			{
				var declaringType = ParentNode as TypeDefinition;
				if (declaringType != null)
					return declaringType.FullName + "." + Name;
				return EnclosingNamespace == null ? Name : EnclosingNamespace.Name + "." + Name;
			}
		}
	}

	public class ClassDefinition : TypeDefinition
	{
		public ClassDefinition(string name) : base(name)
		{
		}

		public override void Accept(DepthFirstVisitor visitor)
		{
			visitor.OnClassDefinition(this);
		}
	}

	/// <summary>
	/// It has no Accept override, so in this stub visiting it calls nothing on the visitor, unlike
	/// Boo, where it reaches OnNamespaceDeclaration.
	/// </summary>
	public class NamespaceDeclaration : Node
	{
		public NamespaceDeclaration(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	/// <summary>
	/// It has no Accept override, so in this stub visiting an import calls nothing on the visitor,
	/// unlike Boo, where it reaches OnImport.
	/// </summary>
	public class Import : Node
	{
		public Import(string @namespace)
		{
			Namespace = @namespace;
		}

		public string Namespace { get; private set; }
	}

	/// <summary>
	/// One script file; its namespace declaration is null where the script declares none.
	/// </summary>
	public class Module : Node
	{
		public Module(NamespaceDeclaration @namespace)
		{
			Namespace = Adopt(@namespace);
			Imports = new NodeCollection<Import>(this);
			Members = new NodeCollection<TypeDefinition>(this);
		}

		public NamespaceDeclaration Namespace { get; private set; }
		public NodeCollection<Import> Imports { get; private set; }
		public NodeCollection<TypeDefinition> Members { get; private set; }

		public override void Accept(DepthFirstVisitor visitor)
		{
			visitor.OnModule(this);
		}
	}

	public class CompileUnit : Node
	{
		public CompileUnit()
		{
			Modules = new NodeCollection<Module>(this);
		}

		public NodeCollection<Module> Modules { get; private set; }

		public override void Accept(DepthFirstVisitor visitor)
		{
			visitor.OnCompileUnit(this);
		}
	}
}
