// Namespace LicenseManager.cs names in its using lines; nothing is taken from it.
namespace Briradex.Tools.UIControls
{
}
