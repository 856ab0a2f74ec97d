/*
 * Returns the member name of a lambda such as () => Foo, giving "Foo"; a body that is not a member
 * access makes the cast yield null and throws NullReferenceException.
 */
using System;
using System.Linq.Expressions;

namespace SharedUtils
{
    static class ReflectionHelpers
    {
        public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            return (propertyExpression.Body as MemberExpression).Member.Name;
        }
    }
}
