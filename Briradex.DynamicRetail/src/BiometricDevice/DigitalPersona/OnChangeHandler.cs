/*
 * Declares a parameterless, void-returning delegate type, the same shape as DataVerified.
 */
namespace Briradex.DynamicRetail.BiometricDevice.DigitalPersona
{
    public delegate void OnChangeHandler();
}
