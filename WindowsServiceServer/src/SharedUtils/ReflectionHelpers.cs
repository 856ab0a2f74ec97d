/*
 * Returns the member name from a lambda such as () => Foo, whose body must be a direct member
 * access.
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
