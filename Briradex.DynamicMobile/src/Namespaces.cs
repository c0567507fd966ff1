// Namespaces the files name in using lines; they hold no types.
namespace Briradex.DynamicMobile.Forms
{
}

namespace Briradex.DynamicMobile.ThirdPartyControls
{
}

namespace Briradex.Tools
{
}
