using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Veldario.SoltaVel.Modules.Api.Http;

namespace Veldario.Example.Host
{
    /// <summary>
    /// Stand-in for the HTTP host's request context: the request's values by name, its culture, and partial views
    /// found through a view locator, "@Model.Name" in them replaced by the model's HTML-encoded property.
    /// </summary>
    public class InMemoryHttpContext : IHttpContext
    {
        private static readonly string[] ViewExtensions = { "cshtml", "html" };
        private readonly IDictionary<string, string> values;
        private readonly IViewLocator viewLocator;

        public InMemoryHttpContext(CultureInfo culture, IDictionary<string, string> values, IViewLocator viewLocator = null)
        {
            Culture = culture;
            this.values = new Dictionary<string, string>(values, StringComparer.OrdinalIgnoreCase);
            this.viewLocator = viewLocator;
        }

        public CultureInfo Culture { get; }

        /// <summary>A new instance of the type, its writable properties set from the request's values of their names.</summary>
        public object Bind(Type type)
        {
            var result = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties().Where(p => p.CanWrite && values.ContainsKey(p.Name)))
                property.SetValue(result, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromString(null, Culture, values[property.Name]));
            return result;
        }

        /// <summary>The view whose "Location/Name" is viewName.</summary>
        public string RenderPartial(string viewName, object model)
        {
            var view = viewLocator.GetLocatedViews(ViewExtensions)
                .FirstOrDefault(v => string.Equals((v.Location + "/" + v.Name).TrimStart('/'), viewName, StringComparison.OrdinalIgnoreCase));
            if (view == null)
                throw new InvalidOperationException("View not found: " + viewName);
            string text;
            using (var reader = view.OpenReader())
                text = reader.ReadToEnd();
            return Regex.Replace(text, @"@Model\.(\w+)",
                m => WebUtility.HtmlEncode(Convert.ToString(model?.GetType().GetProperty(m.Groups[1].Value)?.GetValue(model), Culture)));
        }
    }
}
