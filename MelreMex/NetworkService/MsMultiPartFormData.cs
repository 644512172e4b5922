using System;
using System.Collections.Generic;
using System.Text;

namespace MelreMex.NetworkService
{
    /// <summary>
    /// multipart/form-data请求体：先加表单字段和文件，PrepareFormData写入结束分隔符后由GetFormData取出。
    /// </summary>
    internal class MsMultiPartFormData
    {
        private readonly List<byte> formData = new List<byte>();

        /// <summary>
        /// 分隔符，用于请求的Content-Type
        /// </summary>
        public string Boundary { get; } = "----" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// 添加表单字段
        /// </summary>
        public void AddFormField(string fieldName, string fieldValue)
        {
            Append("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + fieldName + "\"\r\n\r\n" + fieldValue + "\r\n");
        }

        /// <summary>
        /// 添加文件
        /// </summary>
        public void AddStreamFile(string fieldName, string fileName, byte[] fileContent)
        {
            Append("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + fieldName + "\"; filename=\"" + fileName
                + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            formData.AddRange(fileContent);
            Append("\r\n");
        }

        /// <summary>
        /// 写入结束分隔符
        /// </summary>
        public void PrepareFormData()
        {
            Append("--" + Boundary + "--\r\n");
        }

        public IEnumerable<byte> GetFormData()
        {
            return formData;
        }

        private void Append(string text)
        {
            formData.AddRange(Encoding.UTF8.GetBytes(text));
        }
    }
}
