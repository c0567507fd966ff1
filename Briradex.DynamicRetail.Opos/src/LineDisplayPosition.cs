namespace Briradex.DynamicRetail.Opos
{
    /// <summary>
    /// Where the ad screen shows the line display: beside the advertisement or above it.
    /// </summary>
    public enum LineDisplayPosition
    {
        Left,
        Top
    }
}
