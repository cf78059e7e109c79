/*
 * Turns a lambda such as x => x.Name into that property's PropertyInfo or name. Both methods
 * accept only a lambda whose body is a direct member access to a property.
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq.Expressions;
using System.Reflection;

namespace Beaker.Specs
{
    public static class Reflect
    {
        [Pure]
        public static string GetPropertyName<TSource, TProperty>(Expression<Func<TSource, TProperty>> propertyLambda)
        {
            Contract.Requires<ArgumentNullException>(propertyLambda != null);
            // This check must come first, because the next line casts Body to MemberExpression. A
            // value-type property in an object-returning lambda, such as x => (object)x.Count, has
            // a Convert body and fails here.
            Contract.Requires<ArgumentException>(propertyLambda.Body is MemberExpression,
                                                 "Expression must be property");
            // Fields fail here. For x => x.Name.Length the body is the outer access, so Length is
            // returned, not Name.
            Contract.Requires<ArgumentException>(((MemberExpression)propertyLambda.Body).Member is PropertyInfo,
                                                 "Expression must be property");

            // GetPropertyInfo repeats the same checks before reading the member.
            return GetPropertyInfo(propertyLambda).Name;
        }

        [Pure]
        public static PropertyInfo GetPropertyInfo<TSource, TProperty>(Expression<Func<TSource, TProperty>> propertyLambda)
        {
            Contract.Requires<ArgumentNullException>(propertyLambda != null);
            Contract.Requires<ArgumentException>(propertyLambda.Body is MemberExpression,
                                                 "Expression must be property");
            Contract.Requires<ArgumentException>(((MemberExpression)propertyLambda.Body).Member is PropertyInfo,
                                                 "Expression must be property");

            return (PropertyInfo) ((MemberExpression) propertyLambda.Body).Member;
        }
    }
}
