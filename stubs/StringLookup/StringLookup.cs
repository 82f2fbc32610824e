// Stand-in for the protected build's table of hidden strings, compiled into the plug-in. It decodes
// nothing: every id gives an empty string.
namespace TnSvTUSp4aGgKx9lm6
{
    internal static class StringLookup
    {
        internal static string oEDBmTsRCN(int id) => "";
    }
}
