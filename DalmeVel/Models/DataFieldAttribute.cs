using System;

namespace DalmeVel.Models
{
    /// <summary>
    /// 属性对应的数据表列名。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DataFieldAttribute : Attribute
    {
        public DataFieldAttribute(string columnName)
        {
            ColumnName = columnName;
        }

        /// <summary>
        /// 列名。
        /// </summary>
        public string ColumnName { get; set; }
    }
}
