using System;

namespace Library
{
    /// <summary>
    /// The product window's call trace: Tag writes a line to System.Diagnostics.Trace, indented
    /// by the number of In calls not yet closed by Out; New starts a fresh trace.
    /// </summary>
    public class Tracer
    {
        public int indent;

        public Tracer()
        {
            indent = 0;
        }

        public void New()
        {
            indent = 0;
        }

        public void In()
        {
            indent++;
        }

        public void Out()
        {
            indent--;
        }

        public void Tag(string text)
        {
            System.Diagnostics.Trace.WriteLine(new String(' ', 2 * Math.Max(indent, 0)) + text);
        }
    }
}
