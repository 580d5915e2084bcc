/*
 * Static helpers for XML serialization to and from files and strings, plus a reflection-based deep
 * copy. The XML helpers log failures with Debug.LogError and return default(T) rather than
 * throwing, so a null or default result can mean missing data or a failed parse. DeepCopy copies
 * arrays and class instances field by field, recursing into each value, and returns value types
 * and strings as they are.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System;
using System.Xml;
using System.Reflection;
using System.Collections.Generic;

public static class Util
{
    /// <summary>
    /// Overwrites fileName once the object is serialized. Serializer errors are logged, not thrown,
    /// and leave the file as it was.
    /// </summary>
    public static void SerializeObject(object obj, string fileName)
    {
        using (MemoryStream fs = new MemoryStream())
        using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
        {
            try
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Registering an empty prefix and namespace stops the serializer adding the xsi
                // and xsd declarations to the root element.
                ns.Add("", "");
                XmlSerializer serializer = new XmlSerializer(obj.GetType());
                serializer.Serialize(sw, obj, ns);
                sw.Flush();
                File.WriteAllBytes(fileName, fs.ToArray());
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            finally
            {
                sw.Close();
                fs.Close();
            }
        }
    }
    public static T DeserializeObjectByString<T>(string data)
    {
        StringReader stringReader = new StringReader(data);
        XmlReader reader = XmlReader.Create(stringReader);

        try
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            return (T)xmlSerializer.Deserialize(reader);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }

        return default(T);
    }

    public static T DeserializeObjectByFilePath<T>(string fileName)
    {
        // A missing file is logged at normal level, not as an error, and yields default(T).
        if (!File.Exists(fileName))
        {
            Debug.Log(string.Format("File({0}) does not exists", fileName));

            return default(T);
        }

        using (FileStream fs = File.Open(fileName, FileMode.Open))
        using (StreamReader sr = new StreamReader(fs, Encoding.UTF8))
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(sr);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            finally
            {
                sr.Close();
                fs.Close();
            }
        }

        return default(T);
    }

    public static object DeepCopy(object obj)
    {
        if (obj == null)
        {
            return null;
        }
        Type type = obj.GetType();

        // Value types and strings are returned unchanged, so a struct's reference-type fields are
        // shared with the source rather than copied.
        if (type.IsValueType || type == typeof(string))
        {
            return obj;
        }
        else if (type.IsArray)
        {
            Type elementType = type.GetElementType();
            var array = obj as Array;
            // Each element is copied recursively into a fresh array of the same element type and
            // length.
            Array copied = Array.CreateInstance(elementType, array.Length);

            for (int i = 0; i < array.Length; i++)
            {
                copied.SetValue(DeepCopy(array.GetValue(i)), i);
            }

            return Convert.ChangeType(copied, obj.GetType());
        }
        else if (type.IsClass)
        {
            // Activator.CreateInstance needs a parameterless constructor and throws
            // MissingMethodException without one.
            object copy = Activator.CreateInstance(obj.GetType());

            List<FieldInfo> fields = new List<FieldInfo>(type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance));
            // Private fields of the base classes are not returned above, so they are added here.
            for (Type baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
                fields.AddRange(Array.FindAll(baseType.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly), f => f.IsPrivate));

            foreach (FieldInfo field in fields)
            {
                object fieldValue = field.GetValue(obj);
                // Null source fields are skipped, so the copy keeps whatever value its constructor
                // gave those fields.
                if (fieldValue == null)
                {
                    continue;
                }

                field.SetValue(copy, DeepCopy(fieldValue));
            }

        
            return copy;
        }
        else
            throw new ArgumentException("Unknown type");
    }
}
