namespace APIUpdater.Framework.Core.Replacements
{
	public abstract class Document
	{
		public abstract string Text { get; }
		public abstract int GetOffset(int line, int column);
	}

	/// <summary>
	/// A 1-based line and column.
	/// </summary>
	public class SourcePosition
	{
		public SourcePosition(int line, int column)
		{
			Line = line;
			Column = column;
		}

		public int Line { get; private set; }
		public int Column { get; private set; }
	}

	/// <summary>
	/// From the first character to the last, both included.
	/// </summary>
	public class SourceRange
	{
		public SourceRange(int startLine, int startColumn, int endLine, int endColumn)
			: this(new SourcePosition(startLine, startColumn), new SourcePosition(endLine, endColumn))
		{
		}

		public SourceRange(SourcePosition start, SourcePosition end)
		{
			Start = start;
			End = end;
		}

		public SourcePosition Start { get; private set; }
		public SourcePosition End { get; private set; }
	}

	/// <summary>
	/// Takes the edits of an update; the context tells which document each is for.
	/// </summary>
	public interface IUpdateCollector<T>
	{
		void Insert(SourcePosition position, string text, T context);
		void Replace(SourceRange range, string text, T context);
		void Move(SourceRange range, SourcePosition destination, T context);
	}
}

namespace APIUpdater.Framework.Core.Replacements.Actions
{
}

namespace APIUpdater.Framework.Core.Replacements.Checks
{
}
