using System.Collections.Generic;

namespace Briradex.DynamicRetail.BiometricDevice.DigitalPersona
{
    /// <summary>
    /// One user's enrolled fingerprints. Templates has a slot per finger (0 to 9); a finger that is
    /// not enrolled holds null.
    /// </summary>
    public class AppData
    {
        public const int FingerCount = 10;

        public string userID = "";
        public string userName = "";
        public List<DPFP.Template> Templates = new List<DPFP.Template>(new DPFP.Template[FingerCount]);

        public AppData()
        {
        }

        public AppData(string userID, string userName)
        {
            this.userID = userID;
            this.userName = userName;
        }
    }
}
