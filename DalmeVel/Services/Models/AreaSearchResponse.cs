/*
 * Holds an area lookup reply as plain string fields. Its text form uses only province and city and
 * drops every other field.
 */
namespace DalmeVel.Services.Models
{
    using System.Text;

    /// <summary>
    /// 三级接口返回参数。
    /// </summary>
    public class AreaSearchResponse
    {
        public string ret { get; set; }

        public string start { get; set; }

        public string end { get; set; }

        public string country { get; set; }

        public string province { get; set; }

        public string city { get; set; }

        public string district { get; set; }

        public string isp { get; set; }

        public string type { get; set; }

        public string desc { get; set; }

        /// <summary>
        /// The two parts are joined with no separator, so province "A" and city "B" give "AB". A
        /// null part adds nothing, so both null give an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            result.Append(province);
            result.Append(city);
            return result.ToString();
        }
    }
}
