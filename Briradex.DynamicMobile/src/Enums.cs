using System;

namespace Briradex.DynamicMobile
{
    /// <summary>
    /// Why a form's data is sent back to the server.
    /// </summary>
    [Serializable]
    public enum SendBackReason
    {
        None,
        Submit,
        Validate,
        AssistEdit,
        LookupOk,
        LookupCancel,
        ConfirmOk,
        ConfirmCancel,
        LogOff,
        Back,
        Refresh,
        NextPage,
        LastPage,
        FirstPage,
        PreviousPage
    }

    /// <summary>
    /// Direction of a key navigation between the controls of a form.
    /// </summary>
    [Serializable]
    public enum Navigation
    {
        None,
        Up,
        Down,
        Left,
        Right,
        Escape,
        Next,
        Enter
    }

    /// <summary>
    /// Colour themes of the mobile forms.
    /// </summary>
    [Serializable]
    public enum Themes
    {
        None,
        Black,
        Blue,
        Green,
        Red
    }

    /// <summary>
    /// What a form update asks the caller to do next.
    /// </summary>
    [Serializable]
    public enum UpdateFormResult
    {
        ShowForm,
        ConfirmOk,
        ConfirmCancel
    }
}
