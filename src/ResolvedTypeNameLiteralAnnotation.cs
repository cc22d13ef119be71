using Boo.Lang.Compiler.TypeSystem;

namespace BooUpdater
{
	/// <summary>
	/// Set on a call whose string argument names a type: the entity of that type.
	/// </summary>
	public class ResolvedTypeNameLiteralAnnotation
	{
		public static readonly object Key = typeof(ResolvedTypeNameLiteralAnnotation);

		public ResolvedTypeNameLiteralAnnotation(IEntity entity)
		{
			Entity = entity;
		}

		public IEntity Entity { get; private set; }
	}
}
