using System;

namespace Briradex.Tools.Licensing
{
    /// <summary>
    /// What a product asks the licence server for: the customer's licence and where it runs.
    /// </summary>
    [Serializable]
    public class LicenseRequest
    {
        public string CompanyName { get; set; }
        public string LicenseNumber { get; set; }
        public string StoreCode { get; set; }
        public string DatabaseCode { get; set; }
        public string ProductName { get; set; }
        public string TypeName { get; set; }
        public Version ProductVersion { get; set; }
    }
}
