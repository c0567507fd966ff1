/*
 * Carries the cashier, customer, document type and document number for the status bar on top of
 * the base update data; each string starts empty rather than null, and the parameterless
 * constructor passes capacity 5.
 */
using System;

namespace Briradex.DynamicRetail.PosForm
{
    [Serializable]
    public class StatusBarUpdateInfo : FactBoxUpdateInfo
    {
        public string Cashier { get; set; }

        public string Customer { get; set; }

        public string DocumentType { get; set; }

        public string DocumentNumber { get; set; }

        public StatusBarUpdateInfo() : this(5)
        {
        }

        public StatusBarUpdateInfo(int capacity) : base(capacity)
        {
            this.Cashier = "";
            this.Customer = "";
            this.DocumentType = "";
            this.DocumentNumber = "";
        }
    }
}
