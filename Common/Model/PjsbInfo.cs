/*
 * Holds one PjsbInfo record as plain string fields, plus a computed upload-state label and a
 * multi-select flag.
 */
using System;

namespace Common.Model
{
    public class PjsbInfo
    {
        public string Id { get; set; }
        public string smjbh { get; set; }
        public string smybhmc { get; set; }
        public string sczt { get; set; }
        /// <summary>
        /// Maps sczt codes to labels: "0" 未上传, "1" 已上传, "2" 上传中, "3" 上传失败. Any other value, null
        /// included, gives an empty string; for example, sczt "3" yields 上传失败.
        /// </summary>
        public string scztname {
            get {
                string result = string.Empty;
                if (sczt == "0") { result = "未上传"; }
                if (sczt == "1") { result = "已上传"; }
                if (sczt == "2") { result = "上传中"; }
                if (sczt == "3") { result = "上传失败"; }
                return result;
            }
            
        }
        public string fileId { get; set; }
        public string imagepath { get; set; }       
        public string filename { get; set; }
        public string smdate { get; set; }
        public string createdate { get; set; }
        public string uploaddate { get; set; }
        public string jgId { get; set; }
        /// <summary>
        /// Starts false, so a new record is unselected until it is set.
        /// </summary>
        private Boolean _IsMultiCheck = false;
        /// <summary>
        /// 是否多选
        /// </summary>
        public Boolean IsMultiCheck
        {
            get { return _IsMultiCheck; }
            set { _IsMultiCheck = value; }
        }

    }
}
