namespace Briradex.DynamicMobile.Controls
{
    using System.Diagnostics.CodeAnalysis;

    using ControlInfo;

    /// <summary>
    /// Class represents DynamicScanCodeBox control.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedpublicClasses", Justification = "These types are being instantiated by reflection only, therefore the warning.")]
    public class DynamicScanCodeBox : DynamicCodeBox
    {
        /// <summary>
        /// Initializes a new instance of the DynamicScanCodeBox class.
        /// </summary>
        /// <param name="control">MobileControlInfo object</param>
        public DynamicScanCodeBox(MobileControlInfo control)
            : base(control)
        {
            // Only the control type differs; everything else comes from the DynamicCodeBox
            // constructor and the same MobileControlInfo.
            this.ControlType = ControlType.ScanBox;
        }
    }
}
