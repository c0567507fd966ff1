/*
 * Event data naming a designer control by id, with an optional new size, location and control
 * type. Every constructor chains back to the id-only one, and the private setters keep the values
 * fixed once the object is built.
 */
using System;

namespace Briradex.DynamicMobile.Designer
{
    [Serializable()]
    public class ControlEventArgs : EventArgs
    {
        #region Constructors
        
        public ControlEventArgs(string controlId)
        {
            this.ControlId = controlId;
        }
        
        /// <summary>
        /// NewLocation keeps its default Point.Empty, (0,0), in this case.
        /// </summary>
        public ControlEventArgs(string controlId, System.Drawing.Size newSize) : this(controlId)
        {
            this.NewSize = newSize;
        }

        /// <summary>
        /// NewSize keeps its default Size.Empty here.
        /// </summary>
        public ControlEventArgs(string controlId, System.Drawing.Point newLocation ) : this(controlId)
        {
            this.NewLocation = newLocation;
        }

        public ControlEventArgs(string controlId, System.Drawing.Point location, System.Drawing.Size size) : this(controlId)
        {
            this.NewLocation = location;
            this.NewSize = size;
        }

        public ControlEventArgs(string controlId, System.Drawing.Point location, System.Drawing.Size size, ControlInfo.ControlType type) : this(controlId, location, size)
        {
            this.ControlType = type;
        }
        #endregion

        #region Properties

        public string ControlId { get; private set; }

        public System.Drawing.Size NewSize { get; private set; }

        public System.Drawing.Point NewLocation { get; private set; }

        /// <summary>
        /// Holds the enum's default value unless the five-argument constructor set it.
        /// </summary>
        public ControlInfo.ControlType ControlType { get; private set; }

        #endregion
    }
}
