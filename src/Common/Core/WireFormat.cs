using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Aldavo.Common.DataTypes.Preminet20;

namespace Common
{
    /// <summary>
    /// Reads the content server's XML into the data types. The format:
    /// - An element is an object; its attributes and child elements are the object's properties, by name.
    ///   A simple value (string, bool, number, enum) is an attribute or the text of a child element.
    /// - A dictionary property is a child element whose children are the entries: each has the attribute
    ///   "key"; the entry's element name is the class of the value (e.g. &lt;Catalog10 key="games" .../&gt; in
    ///   a Dictionary&lt;string, ICatalogBrowse&gt;); an entry of strings is the text of the element.
    /// - A list property is a child element whose children are the items, read like dictionary entries.
    /// - A CatalogNode's child nodes are &lt;Node&gt; elements inside it.
    /// Names the types do not have are skipped.
    /// </summary>
    public static class WireFormat
    {
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Reads one object of the type from the stream.
        /// </summary>
        public static T Read<T>(Stream stream)
        {
            return (T)ReadObject(typeof(T), XElement.Load(stream));
        }

        private static object ReadObject(Type type, XElement element)
        {
            object target = Activator.CreateInstance(type, true);
            foreach (XAttribute attribute in element.Attributes())
            {
                PropertyInfo property = type.GetProperty(attribute.Name.LocalName, Members);
                if (property != null)
                {
                    property.SetValue(target, ToSimple(property.PropertyType, attribute.Value));
                }
            }
            foreach (XElement child in element.Elements())
            {
                if (target is CatalogNode && child.Name.LocalName == "Node")
                {
                    ((CatalogNode)target).AppendChild((CatalogNode)ReadObject(typeof(CatalogNode), child));
                    continue;
                }
                PropertyInfo property = type.GetProperty(child.Name.LocalName, Members);
                if (property != null)
                {
                    property.SetValue(target, ReadValue(property.PropertyType, child));
                }
            }
            return target;
        }

        private static object ReadValue(Type type, XElement element)
        {
            if (IsSimple(type))
            {
                return ToSimple(type, element.Value);
            }
            if (type.IsGenericType && typeof(IDictionary).IsAssignableFrom(type))
            {
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
                Type valueType = type.GetGenericArguments()[1];
                foreach (XElement entry in element.Elements())
                {
                    dictionary.Add((string)entry.Attribute("key"), ReadEntry(valueType, entry));
                }
                return dictionary;
            }
            if (type.IsGenericType && typeof(IList).IsAssignableFrom(type))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (XElement entry in element.Elements())
                {
                    list.Add(ReadEntry(type.GetGenericArguments()[0], entry));
                }
                return list;
            }
            return ReadObject(type, element);
        }

        /// <summary>
        /// A dictionary or list entry: its element name names the class when the declared type is abstract.
        /// </summary>
        private static object ReadEntry(Type type, XElement entry)
        {
            if (IsSimple(type))
            {
                return ToSimple(type, entry.Value);
            }
            if (type.IsAbstract)
            {
                string name = entry.Name.LocalName;
                type = type.Assembly.GetTypes().First(t => t.Name == name && type.IsAssignableFrom(t));
            }
            return ReadObject(type, entry);
        }

        private static bool IsSimple(Type type)
        {
            return type == typeof(string) || type.IsPrimitive || type.IsEnum;
        }

        private static object ToSimple(Type type, string text)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
