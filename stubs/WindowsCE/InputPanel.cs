// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the soft input panel (on-screen keyboard) of
// Windows CE devices. The desktop has none: the panel is a component that never shows a keyboard.
using System.ComponentModel;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel : Component
    {
    }
}
