using System;

namespace Briradex.DynamicMobile.ControlInfo
{
    /// <summary>
    /// Kind of control a server layout defines.
    /// </summary>
    [Serializable]
    public enum ControlType
    {
        None,
        Label,
        TextBox,
        CodeBox,
        ScanBox,
        PasswordBox,
        NumericUpDown,
        CheckBox,
        Button,
        Submit,
        Cancel,
        LinkLabel,
        Image,
        Table,
        ListBox,
        ComboBox,
        DatePicker,
        SubForm,
        RadioButtonGroup,
        TableBox
    }

    /// <summary>
    /// Field type of the Navision field behind a control or column.
    /// </summary>
    [Serializable]
    public enum NavFieldType
    {
        Text,
        Code,
        BigInteger,
        Boolean,
        Date,
        DateTime,
        Decimal,
        Duration,
        Guid,
        Integer,
        Option,
        Time
    }

    /// <summary>
    /// Where a value sent by the server comes from.
    /// </summary>
    [Serializable]
    public enum ValueSource
    {
        Empty,
        LookupReturnValue
    }

    /// <summary>
    /// Page navigation directions that are enabled; the values are bits (Both = Previous + Next).
    /// </summary>
    [Serializable]
    public enum NavigationEnabled
    {
        None = 0,
        Previous = 1,
        Next = 2,
        Both = 3
    }

    /// <summary>
    /// Role of a button.
    /// </summary>
    [Serializable]
    public enum ButtonType
    {
        Button,
        Submit,
        Cancel,
        LookupOk,
        LookupCancel
    }

    /// <summary>
    /// Kind of assist edit a field offers.
    /// </summary>
    [Serializable]
    public enum AssistEdit
    {
        None,
        Lookup,
        AssistEdit,
        DrillDown
    }

    /// <summary>
    /// Kind of mobile form.
    /// </summary>
    [Serializable]
    public enum FormType
    {
        Card,
        List
    }
}
