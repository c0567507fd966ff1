/*
 * Declares a parameterless, void-returning delegate type for use as a callback signature.
 */
namespace Briradex.DynamicRetail.BiometricDevice.DigitalPersona
{
    public delegate void DataVerified();
}
