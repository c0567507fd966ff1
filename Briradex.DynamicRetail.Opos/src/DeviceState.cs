namespace Briradex.DynamicRetail.Opos
{
    /// <summary>
    /// How far a device got: no device object, closed, open, claimed, enabled.
    /// </summary>
    public enum DeviceState
    {
        Uninitialized,
        Closed,
        Open,
        Claimed,
        Enabled
    }
}
