using System.Collections.Generic;
using System.Linq;

namespace APIUpdater.Framework.Configuration
{
	/// <summary>
	/// What an update changes; the updater's caller hands it in.
	/// </summary>
	public interface IConfigurationProvider
	{
		IEnumerable<TypeReferenceUpdateConfig> TypesToReplace { get; }
		IEnumerable<StringBasedMethodReplacerConfig> StringBasedMethodsToReplace { get; }
	}

	/// <summary>
	/// Names a type (member name null) or one of its members; a nested type's name is "Outer.Inner".
	/// </summary>
	public class MemberReferenceSpec
	{
		public static readonly MemberReferenceSpec Null = new MemberReferenceSpec(null, null, null, null, null, null, false);

		private readonly IEnumerable<string> parameterTypes;
		private readonly bool isMethod;

		/// <summary>
		/// The assembly and the member's type describe the member but take no part in matching.
		/// </summary>
		public MemberReferenceSpec(string assemblyName, string @namespace, string typeName, string memberName,
			string memberTypeName, IEnumerable<string> parameterTypes, bool isMethod)
		{
			Namespace = @namespace;
			TypeName = typeName;
			MemberName = memberName;
			this.parameterTypes = parameterTypes;
			this.isMethod = isMethod;
		}

		public string Namespace { get; private set; }
		public string TypeName { get; private set; }
		public string MemberName { get; private set; }

		/// <summary>
		/// Same namespace, type and member name, and for a method the same parameter types; a null
		/// spec matches nothing.
		/// </summary>
		public bool Matches(MemberReferenceSpec other)
		{
			return other != null && Namespace == other.Namespace && TypeName == other.TypeName && MemberName == other.MemberName
				&& (!isMethod || (other.isMethod && parameterTypes.SequenceEqual(other.parameterTypes)));
		}
	}

	public class TypeReferenceUpdateConfig
	{
		private readonly MemberReferenceSpec source;

		public TypeReferenceUpdateConfig(MemberReferenceSpec source, MemberReferenceSpec target)
		{
			this.source = source;
			Target = target;
		}

		public MemberReferenceSpec Target { get; private set; }

		public bool Matches(MemberReferenceSpec other)
		{
			return source.Matches(other);
		}
	}

	public class StringBasedMethodReplacerConfig
	{
		public StringBasedMethodReplacerConfig(MemberReferenceSpec source)
		{
			Source = source;
		}

		public MemberReferenceSpec Source { get; private set; }

		public bool Matches(MemberReferenceSpec other)
		{
			return Source.Matches(other);
		}
	}
}
