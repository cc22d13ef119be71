// Stand-in for the game engine's scripting API: only what the example's and the tests' scripts
// call, before and after they are updated.
using System;

namespace Engine
{
	public class Thing
	{
		/// <summary>
		/// Adds a component of the engine type with the given name.
		/// </summary>
		public Component AddComponent(string typeName)
		{
			return (Component) Activator.CreateInstance(typeof(Thing).Assembly.GetType("Engine." + typeName, true));
		}
	}

	public class Component
	{
	}

	public class Body : Component
	{
	}

	/// <summary>
	/// The type that the example's configuration renames.
	/// </summary>
	public class Timer
	{
	}

	/// <summary>
	/// What an updated script calls where the component's type is known only when it runs.
	/// </summary>
	public static class UpdaterRuntimeHelper
	{
		public static Component AddComponent(Thing thing, string sourceLocation, string typeName)
		{
			return thing.AddComponent(typeName);
		}
	}
}
