using System;
using Boo.Lang.Compiler.Ast;
using APIUpdater.Framework.Core.Replacements;

namespace BooUpdater
{
	public class BooDocument : Document
	{
		public string FullPath { get; set; }

		public BooDocument(string text, int tabSize = 4)
		{
			_text = text;
			_tabSize = tabSize;
		}

		public char this[int offset]
		{
			get { return _text[offset]; }
		}

		public override string Text
		{
			get { return _text; }
		}

		/// <summary>
		/// Scans from the start of the text, so cost grows with the offset; positions past the end
		/// give 0.
		/// </summary>
		public override int GetOffset(int line, int column)
		{
			return ConvertPositionFormat
				(1, 1, 0, 
				(l, c, _, __) => line == l && column == c,
				(_, __, offset) => offset);
		}

		public SourceLocation OffsetToSourceLocation(int offset)
		{
			return ConvertPositionFormat
				(1, 1, 0, 
				 (_, __, currOffset, ___) => currOffset == offset,
				 (line, column, _) => new SourceLocation(line, column));
		}

		public SourceLocation FindNext(LexicalInfo start, char c)
		{
			// The search includes the start character itself; (-1, -1) signals the character was not
			// found before the end of the text.
			bool found = false;
			var location = ConvertPositionFormat
				(start.Line, start.Column, GetOffset(start.Line, start.Column),
				 (_, __, ___, candidate) => found = c == candidate,
				 (line, column, offset) => new LexicalInfo(start.FileName, line, column));
			return found ? location : new SourceLocation(-1, -1);
		}

		public SourceLocation FindPrevious(LexicalInfo start, char c)
		{
			int offset = GetOffset(start.Line, start.Column),
				line = start.Line, column = start.Column;
			// Walks backwards one character at a time; at a line end or tab the column cannot be
			// derived by decrementing, so line and column are recomputed from the start of the
			// text.
			while (offset >= 0 && _text[offset] != c)
			{
				offset--;
				column--;

				if (offset >= 0 && (_text[offset] == '\n' || _text[offset] == '\r' || _text[offset] == '\t'))
				{
					var src = OffsetToSourceLocation(offset);
					column = src.Column;
					line = src.Line;
				}
			}
			// (-1, -1) signals the character was not found before the start of the text.
			return offset < 0 ? new SourceLocation(-1, -1) : new SourceLocation(line, column);
		}

		public SourceLocation EndSourceLocationFor(LexicalInfo comparisonStart, string toBeCompared)
		{
			int offset = GetOffset(comparisonStart.Line, comparisonStart.Column);
			int endIdx = offset + toBeCompared.Length;
			// Returns null when the compared text would run past the end of the document.
			if (endIdx > _text.Length)
				return null;
			return _text.Substring(offset, toBeCompared.Length) != toBeCompared ?
				null : new SourceLocation(comparisonStart.Line, comparisonStart.Column + toBeCompared.Length - 1);
		}

		/// <summary>
		/// Returns the location of the first non-whitespace character after the token, or null if
		/// the token does not occur from start onward.
		/// </summary>
		public SourceLocation TokenSourceLocationFollowing(LexicalInfo start, string toBeFollowed)
		{
			int offset = GetOffset(start.Line, start.Column);
			int tokenOffset = _text.IndexOf(toBeFollowed, offset, StringComparison.InvariantCulture);
			if (tokenOffset == -1)
				return null;

			tokenOffset += toBeFollowed.Length; //Skip the actual token

			//Skip whitespace
			while (_text.Length > tokenOffset && Char.IsWhiteSpace(_text[tokenOffset]))
				tokenOffset++;

			// A token ending at the text's end gives offset equal to the length, which
			// OffsetToSourceLocation cannot match and so maps to (1, 1).
			return tokenOffset > _text.Length ? null : OffsetToSourceLocation(tokenOffset);
		}

		/// <summary>
		/// Stops at offset 0 even if that character is whitespace.
		/// </summary>
		public int FirstNonSpaceBefore(int offset)
		{
			while (offset > 0 && char.IsWhiteSpace(_text[offset]))
				offset--;
			return offset;
		}

		public string Substring(int start, int length)
		{
			return _text.Substring(start, length);
		}

		/// <summary>
		/// Converts between different formats of representing a position in a document.
		/// </summary>
		/// <typeparam name="T">Format of the converted position</typeparam>
		/// <param name="line">Beginning line</param>
		/// <param name="column">Beginning column</param>
		/// <param name="offset">Beginning offset</param>
		/// <param name="check">Check delegate, must take three arguments - line, column and offset, and one char. Should return true if the exit condition of the conversion to T has been met</param>
		/// <param name="returnFactory">Factory delegate used create the corresponding instance of T. Arguments as for the check delegate; en empty instance must be returned if the conversion was unsucsessful</param>
		private T ConvertPositionFormat<T>
			(int line, int column, int offset, 
			 Func<int, int, int, char, bool> check, 
			 Func<int, int, int, T> returnFactory)
		{
			int startLine = line, startColumn = column;

			while (offset < _text.Length)
			{
				char c = _text[offset];
				if (check(line, column, offset, c))
					return returnFactory(line, column, offset);
				offset++;
				// A lone '\r' ends a line; in "\r\n" only the '\n' advances the line, so the pair
				// counts once.
				if (c == '\n' || (c == '\r' && (offset < _text.Length && _text[offset] != '\n')))
				{
					line++;
					column = 1;
				}
				else
				{
					column++;
					if (c == '\t')
						for (; (column - 1)%_tabSize != 0; column++){}
				}
			}

			// Reached only when no character satisfied the check, including an empty text.
			return returnFactory(startLine, startColumn, 0);
		}


		private readonly string _text;
		private readonly int _tabSize;
	}
}
