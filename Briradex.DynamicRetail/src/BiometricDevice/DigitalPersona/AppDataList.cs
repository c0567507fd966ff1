/*
 * A dictionary of AppData entries keyed by string, adding no members.
 */
using System.Collections.Generic;

namespace Briradex.DynamicRetail.BiometricDevice.DigitalPersona
{
    public class AppDataList : Dictionary<string, AppData>
    {
    }
}
