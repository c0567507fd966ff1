// Stand-in for EvreRex.MessageBox (EvreRex WinForms control suite): MessageBoxModal.Init prepares
// the message boxes; WinForms' own MessageBox is modal to the active form already.
using System.Windows.Forms;

namespace EvreRex.MessageBox
{
    public static class MessageBoxModal
    {
        /// <summary>Prepares the modal message boxes.</summary>
        public static void Init()
        {
            Application.EnableVisualStyles();
        }
    }
}
