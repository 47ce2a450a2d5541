using System;
using System.Linq.Expressions;

namespace GisCore.Extensions
{
    /// <summary>
    /// Helper class for manipulation with Property elements.
    /// </summary>
    public static class Property
    {
        /// <summary>
        /// Retrieves the name of the property referred to in the specified expression.
        /// </summary>
        /// <typeparam name="T">Type of property's container.</typeparam>
        /// <param name="object">Object that contains property designed by expression tree. Property tree evaluation 
        /// is no more required.</param>
        /// <param name="expression">Lambda expression.</param>
        /// <returns>Property name refered by the specified expression.</returns>
        public static string GetPropertyName<T>(this T @object, Expression<Func<T, object>> expression)
        {
            return GetMemberName(expression.Body);
        }

        /// <summary>
        /// Retrieves the name of the property referred to in the specified expression.
        /// </summary>
        /// <param name="object">Object that contains property designed by expression tree. Property tree evaluation 
        /// is no more required.</param>
        /// <param name="expression">Lambda expression.</param>
        /// <remarks>
        /// It's assumed that property tree evaluation is required. For example: () => _object.Name
        /// </remarks>
        /// <returns>Property name refered by the specified expression.</returns>
        public static string GetPropertyName(this object @object, Expression<Func<object>> expression)
        {
            return GetMemberName(expression.Body);
        }

        /// <summary>
        /// Retrieves the name of the property referred to in the specified expression.
        /// </summary>
        /// <typeparam name="T">Type of property's container.</typeparam>
        /// <param name="expression">Lambda expression.</param>
        /// <returns>Property name refered by the specified expression.</returns>
        public static string GetPropertyName<T>(Expression<Func<T, object>> expression)
        {
            return GetMemberName(expression.Body);
        }

        /// <summary>
        /// Retrieves the name of the property referred to in the specified expression.
        /// </summary>
        /// <param name="expression">Lambda expression.</param>
        /// <returns>Property name refered by the specified expression.</returns>
        public static string GetPropertyName(Expression<Func<object>> expression)
        {
            return GetMemberName(expression.Body);
        }

        /// <summary>
        /// Retrieves the name of the member from the designated expression.
        /// </summary>
        /// <param name="expression">Expression.</param>
        /// <returns>Member name.</returns>
        public static string GetMemberName(Expression expression)
        {
            // Walks property chains; for example, () => a.B.C gives "a.B.C", joining each member
            // access with a dot.
            if (expression is MemberExpression)
            {
                MemberExpression memberExpression = (MemberExpression)expression;

                // Recursion stops at a non-member node such as a parameter or a constant, whose
                // name is not included, and at a static member, which has no object expression.
                if (memberExpression.Expression != null && memberExpression.Expression.NodeType == ExpressionType.MemberAccess)
                {
                    return GetMemberName(memberExpression.Expression) + "." + memberExpression.Member.Name;
                }

                return memberExpression.Member.Name;
            }

            // Value-typed members inside a Func returning object are boxed by a Convert node,
            // which is unwrapped here.
            if (expression is UnaryExpression)
            {
                UnaryExpression unaryExpression = (UnaryExpression)expression;

                if (unaryExpression.NodeType != ExpressionType.Convert) 
                    throw new Exception(string.Format("Cannot interpret member from {0}", expression));

                return GetMemberName(unaryExpression.Operand);
            }

            throw new Exception(string.Format("Could not determine member from {0}", expression));
        }
    }
}
