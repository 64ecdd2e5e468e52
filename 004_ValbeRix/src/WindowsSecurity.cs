/*
 * Declares a parameterless native Protect import from crypt32.dll.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace ValbeRix
{
    internal class WindowsSecurity
    {
        [DllImport("crypt32.dll")]
	    private static extern bool Protect();	
    }
}
