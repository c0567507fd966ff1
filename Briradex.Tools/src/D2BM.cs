/*
 * Delegate type building an Expression from two operands, a liftToNull flag and a MethodInfo, like
 * Expression.Equal.
 */
using System.Linq.Expressions;
using System.Reflection;
namespace Briradex.Tools
{
    internal delegate Expression D2BM(Expression exp1, Expression exp2, bool liftToNull, MethodInfo mi);
}
