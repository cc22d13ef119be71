/*
 * Resolves a fully qualified type name by searching the registered assemblies in list order,
 * returning the first match, or null if none has it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BooUpdater
{
	public class Resolver
	{
		public Resolver()
		{
			Assemblies = new List<Assembly>();
		}

		public IList<Assembly> Assemblies { get; private set; }

		public Type ResolveType(string typeFQN)
		{
			foreach (var assm in Assemblies)
			{
				Type t = assm.GetType(typeFQN);
				if (t != null) return t;
			}
			return null;
		}
	}
}
