/*
 * Delegate type building an Expression from one operand and a MethodInfo, like Expression.Negate.
 */
using System.Linq.Expressions;
using System.Reflection;
namespace Briradex.Tools
{
    internal delegate Expression D1M(Expression exp, MethodInfo mi);
}
