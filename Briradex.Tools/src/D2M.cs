/*
 * Delegate type building an Expression from two operands and a MethodInfo, like Expression.Add.
 */
using System.Linq.Expressions;
using System.Reflection;
namespace Briradex.Tools
{
    internal delegate Expression D2M(Expression exp1, Expression exp2, MethodInfo mi);
}
