/*
 * Holds a field identifier and a sort direction for ordering search results. An instance is built
 * either from a field name or from a property-access lambda; the lambda form extracts the property
 * name from the expression tree and passes it to the string factory. Both factories sort ascending
 * unless a direction is given.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace Veldario.SoltaVel.Modules.Api.Search
{
    /// <summary>
    /// Контейнер для хранения поля и направления сортировки.
    /// Для использования в поиске
    /// </summary>
    public sealed class SortField
    {
        private string field;
        private ListSortDirection sortDirection;

        /// <summary>
        /// Идентификатор поля
        /// </summary>
        public string Field
        {
            get { return field; }
            set { field = value; }
        }

        /// <summary>
        /// Направление
        /// </summary>
        public ListSortDirection SortDirection
        {
            get { return sortDirection; }
            set { sortDirection = value; }
        }

        /// <summary>
        /// Создать SortField на основе ключ-делегата
        /// </summary>
        public static SortField From<T>(Expression<Func<T, object>> func, ListSortDirection direction = ListSortDirection.Ascending)
        {
            // Example: From<Person>(p => p.Name) gives Field "Name"; only the bare property name
            // is kept, so neither T nor the declaring type is recorded.
            return From(GetPropertyName(func), direction);
        }

        /// <summary>
        /// Создать SortField
        /// </summary>
        public static SortField From(string field, ListSortDirection direction = ListSortDirection.Ascending)
        {
            return new SortField {Field = field, SortDirection = direction};
        }

        protected static string GetPropertyName<T>(Expression<Func<T, object>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            var body = propertyExpression.Body;
            // A lambda that returns a value-type property is wrapped in a Convert node because its
            // return type is object, so the conversion is unwrapped to reach the member access.
            if (body is UnaryExpression)
            {
                var unaryExpression = (UnaryExpression) body;
                body = unaryExpression.Operand;
            }
            var memberExpression = body as MemberExpression;

            if (memberExpression == null)
            {
                throw new ArgumentException("Invalid argument", "propertyExpression");
            }

            // A field access also forms a MemberExpression, so this cast accepts properties and
            // rejects fields.
            var property = memberExpression.Member as PropertyInfo;

            if (property == null)
            {
                throw new ArgumentException("Argument is not a property", "propertyExpression");
            }

            return property.Name;
        }
    }
}
