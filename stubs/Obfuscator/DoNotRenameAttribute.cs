// Stand-in for Obfuscator.Attribute.DoNotRenameAttribute (the Obfuscator asset): marks members the obfuscator keeps by name; it does nothing here.
namespace Obfuscator.Attribute
{
    [System.AttributeUsage(System.AttributeTargets.All)]
    public class DoNotRenameAttribute : System.Attribute
    {
    }
}
