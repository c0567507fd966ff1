/*
 * Declares a callback that carries a user id and a finger name.
 */
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
    [ComVisible(false)]
    public delegate void Enrolled(string userID, string finger);
}
