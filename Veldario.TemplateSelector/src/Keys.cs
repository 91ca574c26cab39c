/*
 * A plain list of objects that gives the attached Keys property a concrete type that XAML can fill
 * with items.
 */
#region

using System.Collections.Generic;

#endregion

namespace Veldario.TemplateSelector
{
    public class Keys : List<object>
    {
    }
}
