using System;

namespace Briradex.TouchScreen.Controls
{
    /// <summary>
    /// Strength of the background gradient; the value is the intensity 0 to 3 that
    /// General.ConvertToGradientColorBrush takes, None giving a flat colour.
    /// </summary>
    public enum GradientEffect
    {
        None = 0,
        Low = 1,
        Medium = 2,
        High = 3
    }

    public enum CornerAppearance
    {
        Rectangle,
        Rounded
    }

    public enum ButtonAppearance
    {
        Default
    }

    /// <summary>
    /// How TouchPage.ShowPage changes from one page to the next: None switches at once.
    /// </summary>
    public enum PageEffect
    {
        None,
        Fade
    }

    /// <summary>
    /// The screen mode the host sends with the POS form layout, kept as its number.
    /// </summary>
    public enum ScreenMode
    {
    }

    /// <summary>
    /// What a touch screen layout is used for, sent by the host as its number; a panel holds one
    /// layout per usage.
    /// </summary>
    public enum TouchScreenLayoutUsage
    {
    }

    /// <summary>
    /// The handle of the ControlAdorner that was last dragged.
    /// </summary>
    public enum AdornerSizingMode
    {
        None,
        Move,
        Top,
        Bottom,
        Left,
        Right,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    /// <summary>
    /// What a TableBox column shows; ColumnInfo.DataType gives the value type of each.
    /// </summary>
    public enum ColumnType
    {
        Text,
        BigInteger,
        Boolean,
        Button,
        Date,
        DateTime,
        Decimal,
        Integer,
        CheckBox,
        Label,
        CurrencyLabel
    }
}
