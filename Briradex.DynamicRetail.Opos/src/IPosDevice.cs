namespace Briradex.DynamicRetail.Opos
{
    /// <summary>
    /// Marks the OPOS device classes (PosDevice&lt;T&gt; and its descendants).
    /// </summary>
    public interface IPosDevice
    {
    }
}
