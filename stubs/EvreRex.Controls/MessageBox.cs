// Stand-in for EvreRex.MessageBox (EvreRex WinForms control suite): MessageBoxModal.Init prepares
// the message boxes; WinForms' own MessageBox is modal to the active form already.
using System.Windows.Forms;

namespace EvreRex.MessageBox
{
    public static class MessageBoxModal
    {
        /// <summary>Gets whether Init has run.</summary>
        public static bool Initialized { get; private set; }

        /// <summary>Prepares the modal message boxes; repeated calls do nothing more.</summary>
        public static void Init()
        {
            if (Initialized)
                return;
            Application.EnableVisualStyles();
            Initialized = true;
        }
    }
}
