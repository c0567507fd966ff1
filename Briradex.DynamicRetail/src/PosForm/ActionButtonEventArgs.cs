using System;

namespace Briradex.DynamicRetail.PosForm
{
    /// <summary>
    /// This event arguments class is used for efficiently pssing information about the action button click event
    /// from the TableBox control to the presenter. It provides information about the particular row and column
    /// that has been clicked.
    /// It allows creation of pretty implementations like the value list form of Dynamics AX.
    /// </summary>
    [Serializable]
    public class ActionButtonEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// The row index of the button that has been clicked.
        /// </summary>
        public int RowIndex { get; private set; }

        /// <summary>
        /// The column index of the button that has been clicked.
        /// </summary>
        public int ColumnIndex { get; private set; }

        #endregion

        #region Other properties

        /// <summary>
        /// True, when the user double-clicked on the row. Whenever this returns true, the button click is not sent.
        /// </summary>
        public bool DoubleClick { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Standard ctor
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        /// <param name="columnIndex">Index of the column.</param>
        public ActionButtonEventArgs(int rowIndex, int columnIndex, bool doubleClick)
        {
            // ColumnIndex is -1 for selection, double-click and Enter events, which carry no
            // column. For button clicks it is the column's Index, or -1 when that value is not an
            // integer.
            this.RowIndex = rowIndex;
            this.ColumnIndex = columnIndex;
            // DoubleClick is true for mouse double-clicks and the Enter key, false for selection
            // changes and button clicks.
            this.DoubleClick = doubleClick;
        }

        #endregion
    }
}
