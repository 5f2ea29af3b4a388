// Stand-in for Microsoft.VisualC's attributes, which the C++/CLI compiler puts on native types.
// .NET 10 has no Microsoft.VisualC: these only let the declarations in src/ compile.
namespace Microsoft.VisualC
{
    internal class MiscellaneousBitsAttribute : System.Attribute
    {
        public MiscellaneousBitsAttribute(int someBits)
        {
        }
    }

    internal class DebugInfoInPDBAttribute : System.Attribute
    {
    }
}
