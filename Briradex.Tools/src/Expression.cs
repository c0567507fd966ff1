using System;
using System.Reflection;
using System.Collections.Generic;

namespace Briradex.Tools
{
    /// <summary>
    /// Define Namepsace And Assembly used in the Script language.
    /// Inside the Script Code, you can use the full namespace declaration "NAMESPACE.CLS"
    /// which may result in a long code.
    /// To reduce the length of the code, you can add this prefix NAMESPACE,
    /// then you can use just the Class name.
    /// </summary>
    public class Using
    {

        /// <summary>
        /// Maps each namespace to its assembly, or to null when the namespace is taken from already
        /// imported system assemblies.
        /// </summary>
        internal Dictionary<string,Assembly> namespace_list=new Dictionary<string,Assembly>();

        public Using()
        {
            // "System" is always registered, so its classes can be used by short name without any
            // call to Add.
            Add("System");
        }



        /// <summary>
        /// Define Namespace that relatived to ASSEMBLY System That should already be imported,
        /// To be able to call Class or Functions from that NAMESPACE in code without specifying
        /// the full namespace.
        /// </summary>
        /// <param name="namespace_name">NAMESPACE string</param>
        public void Add(string namespace_name)
        {
            // Re-adding a namespace replaces any assembly bound earlier with null rather than
            // throwing on the duplicate key.
            if (namespace_list.ContainsKey(namespace_name))
                namespace_list[namespace_name] = null;
            else
                namespace_list.Add(namespace_name, null);
        }


        /// <summary>
        /// Define Namespace and it's ASSEMBLY to be recognized in the code that will be use in Expression.
        /// </summary>
        /// <param name="namespace_name">NAMESPACE string</param>
        /// <param name="assembly_name">ASSEMBLY string</param>
        public void Add(string namespace_name, string assembly_name)
        {
            Assembly a;
            // Only assemblies already loaded into the current AppDomain are searched; an assembly
            // that has not been loaded yet is not found here.
            Assembly[] all_asmbl = AppDomain.CurrentDomain.GetAssemblies();
            for (int i = 0; i < all_asmbl.Length; i++)
            {                
                a = all_asmbl[i];
                // Prefix match, case-insensitive, against the full display name; the first loaded
                // assembly whose name starts with assembly_name wins, so a short name can match a
                // longer one.
                if (a.FullName.StartsWith(assembly_name,
                    StringComparison.CurrentCultureIgnoreCase))
                {
                    // An existing entry for the namespace is overwritten, so the last successful
                    // Add decides the assembly.
                    if (namespace_list.ContainsKey(namespace_name))
                        namespace_list[namespace_name] = a;
                    else
                        namespace_list.Add(namespace_name, a);
                    return;
                }
            }
            // Reached only when no loaded assembly matches; the namespace list is left unchanged.
            throw new ExprException("Can't find assembly.");
        }

    }



    public class ExprException : System.ApplicationException
    {
        public ExprException(string message)
            : base(message)
        {
        }
    }



    public enum OPERATOR_TYPE
    {
        UNKNOWN = 0,
        OPEN = 1,
        CLOSE = 2,
        PREFIX_UNARY = 3,
        POST_UNARY = 4,
        BINARY = 5,
        CONDITIONAL = 6,
        ASSIGN = 7,
        PRIMARY = 8,
    }



    internal enum TOKEN_TYPE
    {
        NONE = 0,
        COMMENT = 1,
        COMMENT_BLOCK = 2,
        TEXT = 3,
        INT = 4,
        UINT = 5,
        LONG = 6,
        ULONG = 7,
        FLOAT = 8,
        DOUBLE = 9,
        DECIMAL = 10,
        BOOL = 11,
        IDENTIFIER = 12,
        OPERATOR = 13,
    }
}
