/*
 * Delegate type building an Expression from two operands, like Expression.Add.
 */
using System.Linq.Expressions;
namespace Briradex.Tools
{
    internal delegate Expression D2(Expression exp1, Expression exp2);
}
