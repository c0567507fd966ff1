/*
 * Names three keyboard visibility states: none, a numeric keypad, or a full keyboard.
 */
namespace Briradex.DynamicRetail
{
    public enum KeyboardVisibility
    {
        None,
        NumericKeypad,
        Keyboard
    }
}
