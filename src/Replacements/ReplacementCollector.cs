using System.Collections.Generic;
using System.Linq;
using System.Text;
using APIUpdater.Framework.Core.Replacements;
using Boo.Lang.Compiler.Ast;

namespace BooUpdater.Replacements
{
	/// <summary>
	/// Collects the edits of one update run, each for the file that its LexicalInfo names, and
	/// applies them to a file's text. Positions count tab stops as BooDocument does; a range
	/// includes its last character. Edits at one position keep the order in which they were made.
	/// </summary>
	public class ReplacementCollector : IUpdateCollector<LexicalInfo>
	{
		private readonly int tabSize;
		private readonly List<Edit> edits = new List<Edit>();

		public ReplacementCollector(int tabSize)
		{
			this.tabSize = tabSize;
		}

		public void Insert(SourcePosition position, string text, LexicalInfo context)
		{
			edits.Add(new Edit(context.FileName, position, null, text, null));
		}

		public void Replace(SourceRange range, string text, LexicalInfo context)
		{
			edits.Add(new Edit(context.FileName, range.Start, range.End, text, null));
		}

		public void Move(SourceRange range, SourcePosition destination, LexicalInfo context)
		{
			var removal = new Edit(context.FileName, range.Start, range.End, "", null);
			edits.Add(removal);
			edits.Add(new Edit(context.FileName, destination, null, null, removal));
		}

		public string Apply(string fileName, string text)
		{
			var document = new BooDocument(text, tabSize);
			var fileEdits = edits.Where(edit => edit.FileName == fileName).ToList();
			foreach (var edit in fileEdits)
			{
				edit.StartOffset = document.GetOffset(edit.Start.Line, edit.Start.Column);
				edit.EndOffset = edit.Last == null ? edit.StartOffset : document.GetOffset(edit.Last.Line, edit.Last.Column) + 1;
			}
			// Insertions go before a range that starts where they do, and an enclosing range before
			// the ranges within it; otherwise the order of the calls stands.
			var ordered = fileEdits.OrderBy(edit => edit.StartOffset).ThenBy(edit => edit.IsInsertion ? 0 : 1)
				.ThenByDescending(edit => edit.EndOffset).ToList();
			return Render(text, ordered, 0, text.Length, null);
		}

		/// <summary>
		/// The edited text of [from, to); within a moved range, only the edits inside it apply.
		/// </summary>
		private static string Render(string text, IEnumerable<Edit> ordered, int from, int to, Edit moved)
		{
			var builder = new StringBuilder();
			int position = from;
			foreach (var edit in ordered.Where(edit => moved == null || edit.IsWithin(moved)))
			{
				// Skips what lies in a range already replaced or moved away.
				if (edit.StartOffset < position)
					continue;
				builder.Append(text, position, edit.StartOffset - position);
				builder.Append(edit.Text ?? Render(text, ordered, edit.Removal.StartOffset, edit.Removal.EndOffset, edit.Removal));
				position = edit.EndOffset;
			}
			return builder.Append(text, position, to - position).ToString();
		}

		private class Edit
		{
			public Edit(string fileName, SourcePosition start, SourcePosition last, string text, Edit removal)
			{
				FileName = fileName;
				Start = start;
				Last = last;
				Text = text;
				Removal = removal;
			}

			public string FileName { get; private set; }
			public SourcePosition Start { get; private set; }

			/// <summary>
			/// The range's last character; null for an insertion.
			/// </summary>
			public SourcePosition Last { get; private set; }

			/// <summary>
			/// Null where the text of a moved range goes.
			/// </summary>
			public string Text { get; private set; }

			public Edit Removal { get; private set; }
			public int StartOffset { get; set; }
			public int EndOffset { get; set; }
			public bool IsInsertion { get { return Last == null; } }

			/// <summary>
			/// A range may share the other's ends; an insertion at either end stands outside it.
			/// </summary>
			public bool IsWithin(Edit range)
			{
				return this != range && (IsInsertion
					? range.StartOffset < StartOffset && StartOffset < range.EndOffset
					: range.StartOffset <= StartOffset && EndOffset <= range.EndOffset);
			}
		}
	}
}
