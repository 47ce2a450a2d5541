using System;
using System.Linq.Expressions;

namespace GisCore.Extensions.System
{
    /// <summary>
    /// Object extensions.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Checks object whether is Null reference and throws exception in case of Null.
        /// </summary>
        /// <param name="object">Checked object.</param>
        /// <param name="name">Object name. It's used in exception.</param>
        public static void ThrowIfNull(this object @object, string name)
        {
            // Checks the value passed in; the name is used only for the exception message.
            if (@object == null) 
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        /// Checks object whether is Null reference and throws exception in case of Null.
        /// </summary>
        /// <param name="object">Checked object.</param>
        /// <param name="expression">Lambda expression. Expected only object's property. For instance: () => Test </param>
        public static void ThrowIfNull(this object @object, Expression<Func<object>> expression)
        {
            // The lambda serves only to get the name, so () => x yields "x" in the
            // ArgumentNullException.
            ThrowIfNull(@object, Property.GetMemberName(expression.Body));
        }
    }
}
