/*
 * Holds an immutable hex-grid position as a line index and a position within that line. It has a
 * text form for logs and an extension that packs it into CommandData under the keys line and
 * linePosition.
 */
using Astrolords.Datatypes;

namespace AstroLords.Base {
    public class HexCoo
    {
        public readonly int Line;
        public readonly int PositionInLine;

        public HexCoo(int line, int positionInLine) {
            Line = line;
            PositionInLine = positionInLine;
        }

        public override string ToString() {
            return string.Format("{0};{1}", Line, PositionInLine);
        }
    }

    public static class HexCooSerializer {
        public static CommandData Serialize(this HexCoo pos) {
            CommandData res = new CommandData();
            res.SetInt("line", pos.Line);
            res.SetInt("linePosition", pos.PositionInLine);
            return res;
        }
    }
}
