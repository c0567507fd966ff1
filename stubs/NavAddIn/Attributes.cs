// Stand-in for the Dynamics NAV control add-in framework (Microsoft.Dynamics.Framework.UI.Extensibility):
// the attributes that mark an add-in class and the members the page may call.
using System;

namespace Microsoft.Dynamics.Framework.UI.Extensibility
{
    /// <summary>
    /// Marks a class as a control add-in registered under the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ControlAddInExportAttribute : Attribute
    {
        public ControlAddInExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// Marks a method, property or event the page's code may use.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
    public sealed class ApplicationVisibleAttribute : Attribute
    {
    }
}
