namespace Briradex.Tools
{
    /// <summary>
    /// Classifies each parsed token; Primary marks operands, Unknown marks unrecognised tokens.
    /// </summary>
    public enum OperatorType
    {
        Unknown,    // Not an operator
        Open,       // Opening bracket
        Close,      // Closing bracket
        PrefixUnary,// Prefixed unary
        PostUnary,  // Postfixed unary
        Binary,     // Binary operator
        Conditional,// Conditional operator
        Assign,     // Assignment operator
        Primary     // A non-operator value (operand, actually)
    }
}
