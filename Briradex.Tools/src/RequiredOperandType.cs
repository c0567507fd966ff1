/*
 * Internal two-member enum; by default numbering NONE is 0 and SAME is 1.
 */
namespace Briradex.Tools
{
    internal enum RequiredOperandType
    {
        NONE,
        SAME
    }
}
