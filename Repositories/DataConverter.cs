/*
 * Turns a DataTable into a list of T by creating one T per row and copying each column into the
 * property whose DataFieldAttribute names that column. ConvertToList copies the rows, ConvertTo
 * loops over them, and CreateItem fills one object, passing a per-type fallback such as 0 or
 * DateTime.MinValue to the GetDefault extension methods. Exceptions are logged, not thrown, so
 * callers may get partly filled objects or a null list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using DalmeVel.Utilities;
using DalmeVel.Models;

namespace Repositories
{
    /// <summary>
    /// 数据转换类
    /// </summary>
    public static class DataConverter
    {
        /// <summary>
        /// DataTable转成为List
        /// </summary>
        public static List<T> ConvertToList<T>(DataTable table)
        {
            // A null table returns null, and so does a table with no rows, because ConvertTo only
            // creates the list when there is at least one row; callers must test for null.
            if (table == null)
            {
                return null;
            }
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow row in table.Rows)
            {
                rows.Add(row);
            }
            return ConvertTo<T>(rows);
        }
        /// <summary>
        /// 将DataRow集合转成为相应的对象集合
        /// </summary>
        private static List<T> ConvertTo<T>(IList<DataRow> rows)
        {
            List<T> list = null;
            try
            {
                if (rows != null && rows.Count > 0)
                {
                    list = new List<T>();
                    foreach (DataRow row in rows)
                    {
                        T item = CreateItem<T>(row);
                        list.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevel.ERROR, ex.Message + ex.StackTrace);
            }
            return list;
        }
        /// <summary>
        /// 将DataRow转成为相应的对象 
        /// </summary>
        private static T CreateItem<T>(DataRow row)
        {
            T obj = default(T);
            if (row != null)
            {
                try
                {
                    // T needs a public parameterless constructor. Without one, the exception is
                    // caught below and obj stays default(T), so when T is a reference type a null
                    // is added to the list for that row.
                    obj = Activator.CreateInstance<T>();
                    PropertyInfo[] propertyInfo = obj.GetType().GetProperties();
                    if (propertyInfo != null)
                    {
                        foreach (DataColumn column in row.Table.Columns)
                        {
                            foreach (PropertyInfo item in propertyInfo)
                            {
                                try
                                {
                                    // A property matches when one of its DataFieldAttribute
                                    // entries has exactly this ColumnName, compared
                                    // case-sensitively; an attribute for LoginName does not match
                                    // a column named loginname.
                                    var attributes = item.GetCustomAttributes(typeof(DataFieldAttribute), false).Where(a => ((DataFieldAttribute)a).ColumnName == column.ColumnName);
                                    if (attributes != null && attributes.Count() > 0)
                                    {
                                        // The full type name picks the conversion. A Nullable<int>
                                        // property has another FullName and takes the default
                                        // branch, which assigns the raw cell, so a DBNull or
                                        // mismatched value throws, is logged and leaves the
                                        // property unset.
                                        switch (item.PropertyType.FullName)
                                        {
                                            case "System.String":
                                                item.SetValue(obj, row[column.ColumnName].GetDefaultString(string.Empty), null);
                                                break;
                                            case "System.Int32":
                                                item.SetValue(obj, row[column.ColumnName].GetDefaultInt32(0), null);
                                                break;
                                            case "System.Int64":
                                                item.SetValue(obj, row[column.ColumnName].GetDefaultInt64(0), null);
                                                break;
                                            case "System.DateTime":
                                                item.SetValue(obj, row[column.ColumnName].GetDefaultDateTime(DateTime.MinValue), null);
                                                break;
                                            case "System.Boolean":
                                                item.SetValue(obj, row[column.ColumnName].GetDefaultBoolean(false), null);
                                                break;
                                            case "System.Double":
                                                item.SetValue(obj, row[column.ColumnName].GetDefaultDouble(0d), null);
                                                break;
                                            case "System.Decimal":
                                                item.SetValue(obj, row[column.ColumnName].GetDefaultDecimal(0.0m), null);
                                                break;
                                            default:
                                                item.SetValue(obj, row[column.ColumnName], null);
                                                break;
                                        }
                                        // Leaves the property loop after the first match, so each
                                        // column sets at most one property even if several
                                        // properties name the same column.
                                        break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failed assignment is logged, and the remaining properties
                                    // and columns are still processed.
                                    Logger.WriteLog(LogLevel.ERROR, ex.Message + ex.StackTrace);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLog(LogLevel.ERROR, ex.Message + ex.StackTrace);
                }
            }
            return obj;
        }
    }
}
