/*
 * Defines the editor commands a designer context action can name, covering clipboard, undo and
 * redo, find and replace, printing and file handling, plus a NotACommand member.
 */
namespace Briradex.DynamicRetail.Designer
{
    /// <summary>
    /// Enumeration of context action types.
    /// </summary>
    public enum ContextActionType
    {
        CancelPrint,
        Close,
        ContextMenu,
        Copy,
        CorrectionList,
        Cut,
        Delete,
        Find,
        Help,
        New,
        NotACommand,
        Open,
        Paste,
        Print,
        PrintPreview,
        Properties,
        Redo,
        Replace,
        Save,
        SaveAs,
        SelectAll,
        Stop,
        Undo
    }
}
