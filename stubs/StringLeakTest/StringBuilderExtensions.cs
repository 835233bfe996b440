// Stand-in for the StringLeakTest garbage-free StringBuilder helpers (an outside Unity library).
using System.Text;

namespace StringLeakTest
{
    public static class StringBuilderExtensions
    {
        // Appends the formatted text, like AppendFormat.
        public static StringBuilder ConcatFormat(this StringBuilder sb, string format, params object[] args)
        {
            return sb.AppendFormat(format, args);
        }
    }
}
