// Stand-in for the Boo compiler's type system (no registry serves Boo): the entities that the
// compiler binds to the nodes, with only the members that the updater reads.
using System;
using System.Reflection;
using Boo.Lang.Compiler.Ast;

namespace Boo.Lang.Compiler.TypeSystem
{
	public enum EntityType
	{
		Type, Method, Constructor, Local, Namespace, BuiltinFunction
	}

	public interface IEntity
	{
		string Name { get; }
		string FullName { get; }
		EntityType EntityType { get; }
	}

	public interface IType : IEntity
	{
		/// <summary>
		/// An array's element type; any other type is its own.
		/// </summary>
		IType ElementType { get; }
	}

	public interface IMember : IEntity
	{
		IType Type { get; }
	}

	public interface IParameter : IEntity
	{
		IType Type { get; }
	}

	public interface IMethod : IEntity
	{
		IType ReturnType { get; }
		IType DeclaringType { get; }
		IParameter[] GetParameters();
	}

	public interface IExternalEntity : IEntity
	{
		MemberInfo MemberInfo { get; }
	}

	public class BuiltinFunction : IEntity
	{
		/// <summary>
		/// The compiler's evaluation of a sequence of expressions, as in a value type's instantiation.
		/// </summary>
		public static readonly BuiltinFunction Eval = new BuiltinFunction("__eval__");

		private BuiltinFunction(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
		public string FullName { get { return Name; } }
		public EntityType EntityType { get { return EntityType.BuiltinFunction; } }
	}

	/// <summary>
	/// Bound where the compiler could not resolve a reference.
	/// </summary>
	public class Error
	{
	}
}

namespace Boo.Lang.Compiler.TypeSystem.Reflection
{
	public class ExternalType : IType
	{
		public ExternalType(Type actualType)
		{
			ActualType = actualType;
		}

		public Type ActualType { get; private set; }
		public string Name { get { return ActualType.Name; } }
		public string FullName { get { return ActualType.FullName; } }
		public EntityType EntityType { get { return EntityType.Type; } }
		public IType ElementType { get { return ActualType.HasElementType ? new ExternalType(ActualType.GetElementType()) : this; } }
	}

	public class ExternalMethod : IExternalEntity
	{
		public ExternalMethod(MethodBase methodInfo)
		{
			MethodInfo = methodInfo;
		}

		public MethodBase MethodInfo { get; private set; }
		public MemberInfo MemberInfo { get { return MethodInfo; } }
		public IType DeclaringType { get { return new ExternalType(MethodInfo.DeclaringType); } }
		public string Name { get { return MethodInfo.Name; } }
		public string FullName { get { return MethodInfo.DeclaringType.FullName + "." + Name; } }
		public EntityType EntityType { get { return MethodInfo.IsConstructor ? EntityType.Constructor : EntityType.Method; } }
	}

	public class ExternalConstructor : ExternalMethod
	{
		public ExternalConstructor(ConstructorInfo constructorInfo) : base(constructorInfo)
		{
		}
	}
}

namespace Boo.Lang.Compiler.TypeSystem.Internal
{
	/// <summary>
	/// A type that the compile unit defines.
	/// </summary>
	public class AbstractInternalType : IType
	{
		private readonly TypeDefinition node;

		public AbstractInternalType(TypeDefinition node)
		{
			this.node = node;
		}

		public string Name { get { return node.Name; } }
		public string FullName { get { return node.FullName; } }
		public EntityType EntityType { get { return EntityType.Type; } }
		public IType ElementType { get { return this; } }

		public IEntity ParentNamespace
		{
			get { return new InternalNamespace(node.EnclosingNamespace == null ? "" : node.EnclosingNamespace.Name); }
		}

		/// <summary>
		/// The enclosing type's entity for a nested type, else null.
		/// </summary>
		public IEntity DeclaringEntity
		{
			get
			{
				var declaringType = node.ParentNode as TypeDefinition;
				return declaringType == null ? null : declaringType.Entity;
			}
		}
	}

	/// <summary>
	/// The namespace of an internal type; the global namespace's name is empty.
	/// </summary>
	public class InternalNamespace : IEntity
	{
		public InternalNamespace(string fullName)
		{
			FullName = fullName;
		}

		public string Name { get { return FullName.Substring(FullName.LastIndexOf('.') + 1); } }
		public string FullName { get; private set; }
		public EntityType EntityType { get { return EntityType.Namespace; } }
	}

	public class InternalMethod : IEntity
	{
		public InternalMethod(Method node)
		{
			Node = node;
		}

		public Node Node { get; private set; }
		public string Name { get { return ((Method) Node).Name; } }
		public string FullName { get { return ((Method) Node).DeclaringType.FullName + "." + Name; } }
		public EntityType EntityType { get { return EntityType.Method; } }
	}

	public class InternalLocal : IEntity
	{
		private readonly Local local;

		public InternalLocal(Local local, IType type)
		{
			this.local = local;
			Type = type;
		}

		public IType Type { get; private set; }
		public string Name { get { return local.Name; } }
		public string FullName { get { return local.Name; } }
		public EntityType EntityType { get { return EntityType.Local; } }
	}
}

namespace Boo.Lang.Compiler.Steps
{
	/// <summary>
	/// Only holds the namespace that the updater's usings name.
	/// </summary>
	internal class NamespacePlaceholder
	{
	}
}

namespace Boo.Lang.Compiler.TypeSystem.Services
{
	/// <summary>
	/// Only holds the namespace that the updater's usings name.
	/// </summary>
	internal class NamespacePlaceholder
	{
	}
}
