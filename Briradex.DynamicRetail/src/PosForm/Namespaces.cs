// Namespaces MessageBox.cs names in its using lines; nothing is taken from them.
namespace Briradex.DynamicRetail.PosDeviceManager
{
}

namespace Briradex.Licensing
{
}
