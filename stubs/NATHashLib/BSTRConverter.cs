// Stand-in for NATHashLib's BSTRConverter (a COM string holder the host passes by reference to
// receive a string): holds one string.
using System.Runtime.InteropServices;

namespace NATHashLib
{
    [ComVisible(true)]
    public class BSTRConverter
    {
        public string BSTR { get; set; }
    }
}
