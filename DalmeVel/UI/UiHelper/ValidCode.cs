using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace DalmeVel.UI.UiHelper
{
    /// <summary>
    /// 验证码：随机生成的字符及其图片。
    /// </summary>
    public class ValidCode
    {
        /// <summary>
        /// 验证码字符类型
        /// </summary>
        public enum CodeType
        {
            Numbers
        }

        private static readonly Random random = new Random();

        /// <summary>
        /// 验证码
        /// </summary>
        public string CheckCode { get; private set; }

        public ValidCode(int length, CodeType codeType)
        {
            StringBuilder code = new StringBuilder();
            for (int i = 0; i < length; i++)
            {
                code.Append(random.Next(10));
            }
            CheckCode = code.ToString();
        }

        /// <summary>
        /// 生成验证码图片（PNG）。
        /// </summary>
        public Stream CreateCheckCodeImage()
        {
            MemoryStream stream = new MemoryStream();
            using (Bitmap image = new Bitmap(CheckCode.Length * 18 + 8, 30))
            using (Graphics g = Graphics.FromImage(image))
            using (Font font = new Font("Arial", 14, FontStyle.Bold | FontStyle.Italic))
            {
                g.Clear(Color.White);
                // 干扰线
                for (int i = 0; i < 6; i++)
                {
                    g.DrawLine(Pens.Silver, random.Next(image.Width), random.Next(image.Height), random.Next(image.Width), random.Next(image.Height));
                }
                for (int i = 0; i < CheckCode.Length; i++)
                {
                    g.DrawString(CheckCode[i].ToString(), font, Brushes.DarkBlue, 4 + i * 18, random.Next(0, 6));
                }
                image.Save(stream, ImageFormat.Png);
            }
            stream.Position = 0;
            return stream;
        }
    }
}
