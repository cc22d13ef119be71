using System;
using APIUpdater.Framework.Configuration;

namespace APIUpdater.Framework.Util
{
	public static class Utils
	{
		/// <summary>
		/// The spec of a type; a nested type is named after its declaring type, "Outer.Inner".
		/// </summary>
		public static MemberReferenceSpec MemberReferenceSpecFor(string @namespace, string typeName, string declaringTypeName)
		{
			return new MemberReferenceSpec(null, @namespace, declaringTypeName == null ? typeName : declaringTypeName + "." + typeName,
				null, null, null, false);
		}
	}

	public static class ScriptUpdatingConstants
	{
		/// <summary>
		/// The engine's class that the rewritten AddComponent calls go through when the component's
		/// type is known only at run time.
		/// </summary>
		public static readonly Type RuntimeHelperClass = typeof(Engine.UpdaterRuntimeHelper);
	}
}
