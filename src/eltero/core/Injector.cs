using System.Reflection;

namespace eltero.core
{
    public static class Injector
    {
        /// <summary>
        /// Sets every settable [Inject] property of obj's type and its bases, public or not, to what
        /// the scope resolves for (property type, attribute name); a key with nothing registered
        /// leaves the property as it is.
        /// </summary>
        public static void Inject(object obj, Container.IScope scope)
        {
            for (var type = obj.GetType(); type != null; type = type.BaseType)
            {
                foreach (var property in type.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var attribute = property.GetCustomAttribute<InjectAttribute>();
                    if (attribute == null || !property.CanWrite)
                        continue;
                    var value = scope.Resolve((property.PropertyType, attribute.Name));
                    if (value != null)
                        property.SetValue(obj, value);
                }
            }
        }
    }
}
