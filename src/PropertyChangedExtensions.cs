using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace GisCore
{
    /// <summary>
    /// Marked obsolete with error=true, so any call site fails to compile.
    /// </summary>
    [Obsolete("Has been replaced by System.ComponentModel.NotifyPropertyChangedExtensions.cs", true)]
    public static class PropertyChangedExtensions
    {
		/// <summary>
		/// Raises the specified handler. Modified version of http://stackoverflow.com/questions/3282341/c-sharp-calling-propertychanged-with-expression-bodies/21344099#21344099 
		/// which uses INotifyPropertyChanged.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="handler">The handler.</param>
		/// <param name="propertyExpression">The property expression.</param>
		/// <exception cref="System.ArgumentException">
		/// 'propertyExpression' should be a member expression
		/// or
		/// 'propertyExpression' body should be a constant expression
		/// </exception>
		public static void Raise<T>(this PropertyChangedEventHandler handler, Expression<Func<T>> propertyExpression)
		{
			if (handler != null)
			{
				// Only a member access such as () => this.Name is accepted; anything else,
				// including a conversion-wrapped member, fails the cast and throws.
				var body = propertyExpression.Body as MemberExpression;

				if (body == null)
					throw new ArgumentException("'propertyExpression' should be a member expression");

				var target = body.Expression as ConstantExpression;

				if (target == null)
					throw new ArgumentException("'propertyExpression' body should be a constant expression");

				// The captured instance is recovered by compiling a parameterless lambda over the
				// constant, and it becomes the sender of the event.
				var e = Expression.Lambda(target, new ParameterExpression[] { });
				var d = e.Compile();
				var obj = d.DynamicInvoke();

				var propertyName = body.Member.Name;
				var args = new PropertyChangedEventArgs(propertyName);

				handler(obj, args);
			}
		}
  	}
}
