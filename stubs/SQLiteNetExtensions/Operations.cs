// Stand-in for SQLiteNetExtensions' read and write operations: objects are stored and read
// together with their OneToOne and OneToMany children, found through the ForeignKey attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class WriteOperations
    {
        /// <summary>
        /// Stores the element and its children. A OneToMany list replaces the children stored
        /// before under the element's key. With recursive the children's children are stored too.
        /// </summary>
        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            Type type = element.GetType();
            foreach (var relation in Relations.Of(type).Where(r => r.ForeignKeyOnOrigin))
            {
                object child = relation.Property.GetValue(element);
                if (child == null)
                {
                    continue;
                }
                Store(conn, child, recursive);
                relation.ForeignKey.SetValue(element, Relations.Convert(Relations.KeyOf(conn, child), relation.ForeignKey.PropertyType));
            }

            Relations.Save(conn, element);
            object key = Relations.KeyOf(conn, element);

            foreach (var relation in Relations.Of(type).Where(r => !r.ForeignKeyOnOrigin))
            {
                TableMapping childMap = conn.GetMapping(relation.ChildType);
                if (relation.IsToMany)
                {
                    // Every child row stored under this key is deleted before the list is written,
                    // so a child left out of the list is gone. SQLiteNetExtensions instead sets
                    // the foreign key of such children to null and keeps their rows.
                    conn.Execute($"delete from \"{childMap.TableName}\" where \"{childMap.FindColumnWithPropertyName(relation.ForeignKey.Name).Name}\" = ?", key);
                }
                IEnumerable children = relation.IsToMany
                    ? relation.Property.GetValue(element) as IEnumerable
                    : new[] { relation.Property.GetValue(element) };
                foreach (object child in children?.Cast<object>().Where(c => c != null) ?? Enumerable.Empty<object>())
                {
                    relation.ForeignKey.SetValue(child, Relations.Convert(key, relation.ForeignKey.PropertyType));
                    Store(conn, child, recursive);
                }
            }
        }

        public static void InsertOrReplaceAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
        {
            conn.RunInTransaction(() =>
            {
                foreach (object element in elements)
                {
                    conn.InsertOrReplaceWithChildren(element, recursive);
                }
            });
        }

        private static void Store(SQLiteConnection conn, object element, bool recursive)
        {
            if (recursive)
            {
                conn.InsertOrReplaceWithChildren(element, true);
            }
            else
            {
                Relations.Save(conn, element);
            }
        }
    }

    public static class ReadOperations
    {
        /// <summary>
        /// The rows matching the filter, each with its children; with recursive the children's
        /// children as well.
        /// </summary>
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            TableQuery<T> query = conn.Table<T>();
            List<T> elements = (filter == null ? query : query.Where(filter)).ToList();
            foreach (T element in elements)
            {
                conn.GetChildren(element, recursive);
            }
            return elements;
        }

        public static void GetChildren<T>(this SQLiteConnection conn, T element, bool recursive = false)
        {
            Type type = element.GetType();
            object key = Relations.KeyOf(conn, element);
            foreach (var relation in Relations.Of(type))
            {
                TableMapping childMap = conn.GetMapping(relation.ChildType);
                List<object> children;
                if (relation.ForeignKeyOnOrigin)
                {
                    object foreignKey = relation.ForeignKey.GetValue(element);
                    children = foreignKey == null
                        ? new List<object>()
                        : conn.Query(childMap, $"select * from \"{childMap.TableName}\" where \"{childMap.PK.Name}\" = ? order by rowid limit 1", Relations.Convert(foreignKey, childMap.PK.ColumnType));
                }
                else
                {
                    children = conn.Query(childMap, $"select * from \"{childMap.TableName}\" where \"{childMap.FindColumnWithPropertyName(relation.ForeignKey.Name).Name}\" = ? order by rowid", key);
                }

                if (recursive)
                {
                    foreach (object child in children)
                    {
                        conn.GetChildren(child, true);
                    }
                }

                if (relation.IsToMany)
                {
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(relation.ChildType));
                    children.ForEach(c => list.Add(c));
                    relation.Property.SetValue(element, list);
                }
                else
                {
                    relation.Property.SetValue(element, children.FirstOrDefault());
                }
            }
        }
    }

    /// <summary>
    /// The OneToOne and OneToMany properties of a type and the ForeignKey property that links
    /// each: on the origin (it holds the child's key) or on the child (it holds the origin's key).
    /// </summary>
    internal class Relations
    {
        public PropertyInfo Property;
        public Type ChildType;
        public bool IsToMany;
        public PropertyInfo ForeignKey;
        public bool ForeignKeyOnOrigin;

        /// <summary>
        /// Only one-to-one and one-to-many links are found here. SQLiteNetExtensions also handles
        /// ManyToOne, ManyToMany and TextBlob relationships.
        /// </summary>
        public static IEnumerable<Relations> Of(Type type)
        {
            foreach (PropertyInfo property in type.GetProperties())
            {
                var attribute = property.GetCustomAttribute<RelationshipAttribute>(true);
                if (attribute == null)
                {
                    continue;
                }
                bool toMany = attribute is OneToManyAttribute;
                Type childType = toMany ? property.PropertyType.GetGenericArguments()[0] : property.PropertyType;
                PropertyInfo onOrigin = toMany ? null : ForeignKeyTo(type, childType);
                yield return new Relations
                {
                    Property = property,
                    ChildType = childType,
                    IsToMany = toMany,
                    ForeignKey = onOrigin ?? ForeignKeyTo(childType, type),
                    ForeignKeyOnOrigin = onOrigin != null
                };
            }
        }

        private static PropertyInfo ForeignKeyTo(Type owner, Type target)
        {
            return owner.GetProperties().FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType == target);
        }

        public static object KeyOf(SQLiteConnection conn, object element)
        {
            return conn.GetMapping(element.GetType()).PK.GetValue(element);
        }

        /// <summary>
        /// Inserts a new row for an unset auto-increment key, gives an unset text key a new GUID,
        /// and otherwise inserts or replaces the row with the element's key.
        /// </summary>
        public static void Save(SQLiteConnection conn, object element)
        {
            TableMapping map = conn.GetMapping(element.GetType());
            object key = map.PK.GetValue(element);
            if (map.PK.IsAutoInc && System.Convert.ToInt64(key) == 0)
            {
                conn.Insert(element);
                return;
            }
            if (map.PK.ColumnType == typeof(string) && string.IsNullOrEmpty((string)key))
            {
                map.PK.SetValue(element, Guid.NewGuid().ToString());
            }
            conn.InsertOrReplace(element);
        }

        public static object Convert(object value, Type type)
        {
            if (value == null)
            {
                return null;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            return target == typeof(string) ? value.ToString() : System.Convert.ChangeType(value, target);
        }
    }
}
