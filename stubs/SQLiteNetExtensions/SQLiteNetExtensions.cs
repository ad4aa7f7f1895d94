// Working replacement of the SQLiteNetExtensions package (not served here), over sqlite-net:
// the [ForeignKey] and [OneToOne] attributes and the *WithChildren calls that EasySet's DeviceStorage makes.
// A [OneToOne] property of type C is paired with the [ForeignKey(typeof(C))] property of the same class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>
    /// Keeps one-to-one relationships over sqlite-net. Reads fill each [OneToOne] property by
    /// finding the row whose key is in its paired foreign key. Writes store the child first, then
    /// copy its primary key into that foreign key. Other relationship kinds of the library are not
    /// handled.
    /// </summary>
    public class ForeignKeyAttribute : IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OneToOneAttribute : IgnoreAttribute
    {
    }
}

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        public static T GetWithChildren<T>(this SQLiteConnection conn, object pk) where T : new()
        {
            var element = conn.Get<T>(pk);
            conn.GetChildren(element);
            return element;
        }

        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn) where T : new()
        {
            var elements = conn.Table<T>().ToList();
            foreach (var element in elements)
            {
                conn.GetChildren(element);
            }
            return elements;
        }

        private static void GetChildren(this SQLiteConnection conn, object element)
        {
            foreach (var relation in Relation.Of(element.GetType()))
            {
                var key = relation.ForeignKey.GetValue(element);
                var child = Relation.IsEmptyKey(key) ? null : conn.Find(key, conn.GetMapping(relation.Child.PropertyType));
                relation.Child.SetValue(element, child);
            }
        }
    }

    public static class WriteOperations
    {
        public static void UpdateWithChildren(this SQLiteConnection conn, object element)
        {
            conn.WriteChildren(element, false);
            conn.Update(element);
        }

        /// <summary>
        /// Even when recursive is false, this stub stores every set child itself, while the
        /// library's non-recursive writes only refresh foreign keys from children already stored.
        /// </summary>
        public static void InsertAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
        {
            conn.RunInTransaction(() =>
            {
                foreach (var element in elements)
                {
                    conn.WriteChildren(element, recursive);
                    conn.Insert(element);
                }
            });
        }

        public static void InsertOrReplaceAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
        {
            conn.RunInTransaction(() =>
            {
                foreach (var element in elements)
                {
                    conn.WriteChildren(element, recursive);
                    conn.InsertOrReplace(element);
                }
            });
        }

        // Stores each OneToOne child that is set and copies its primary key into the paired foreign key.
        private static void WriteChildren(this SQLiteConnection conn, object element, bool recursive)
        {
            foreach (var relation in Relation.Of(element.GetType()))
            {
                var child = relation.Child.GetValue(element);
                if (child == null)
                {
                    continue;
                }
                if (recursive)
                {
                    conn.WriteChildren(child, true);
                }

                var pk = conn.GetMapping(child.GetType()).PK;
                if (pk != null && pk.IsAutoInc && Relation.IsEmptyKey(pk.GetValue(child)))
                {
                    conn.Insert(child);
                }
                else
                {
                    conn.InsertOrReplace(child);
                }

                if (pk != null)
                {
                    var keyType = Nullable.GetUnderlyingType(relation.ForeignKey.PropertyType) ?? relation.ForeignKey.PropertyType;
                    relation.ForeignKey.SetValue(element, Convert.ChangeType(pk.GetValue(child), keyType));
                }
            }
        }
    }

    internal class Relation
    {
        public PropertyInfo Child { get; private set; }
        public PropertyInfo ForeignKey { get; private set; }

        public static IEnumerable<Relation> Of(Type type)
        {
            var properties = type.GetRuntimeProperties().ToList();
            foreach (var child in properties.Where(p => p.GetCustomAttribute<OneToOneAttribute>() != null))
            {
                var foreignKey = properties.FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>()?.ForeignType == child.PropertyType);
                if (foreignKey != null)
                {
                    yield return new Relation { Child = child, ForeignKey = foreignKey };
                }
            }
        }

        public static bool IsEmptyKey(object key)
        {
            return key == null || (key is IConvertible && !(key is string) && Convert.ToInt64(key) == 0);
        }
    }
}
