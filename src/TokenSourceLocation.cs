/*
 * Holds the start and end source locations of a token. The setters are private, so only the
 * constructor assigns them and the pair does not change afterwards.
 */
using Boo.Lang.Compiler.Ast;

namespace BooUpdater
{
    public class TokenSourceLocation
    {
        private SourceLocation start;
        private SourceLocation end;

        public TokenSourceLocation(SourceLocation start, SourceLocation end)
        {
            Start = start;
            End = end;
        }

        public SourceLocation Start
        {
            get { return start; }
            private set { start = value; }
        }

        public SourceLocation End
        {
            get { return end; }
            private set { end = value; }
        }
    }
}
