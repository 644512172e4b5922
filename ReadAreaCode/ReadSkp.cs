using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Security.Cryptography;

namespace ReadAreaCode
{
   /// <summary>
   /// Wraps the native tax-disk and Encry libraries. All calls go through P/Invoke with ANSI
   /// strings.
   /// </summary>
   public static class ReadSkp
    {
        /// <summary>
        /// Shared by both dynamic-load methods. Calling them at the same time from several threads
        /// would overwrite this handle.
        /// </summary>
        static int hModule;

        /// <summary>
        /// Every request is an XML business message. The native side writes its reply into
        /// sOutputInfo, so that buffer's capacity must fit the reply.
        /// </summary>
        [DllImport("skpc.DLL", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int OperateDisk(StringBuilder sInputInfo, StringBuilder sOutputInfo);

        /// <summary>
        /// 本动态链接库实现将文件服务器下载下来的电子化发票文件解密
        /// </summary>
        /// <param name="cxfs">查询方式</param>
        /// <param name="sh">加密后的字符串</param>
        /// <returns>成功返回0，有错误返回错误信息代码</returns> 
        [DllImport("Encry.DLL", CharSet = CharSet.Ansi)]
        private static extern int ReadInvoices(StringBuilder cxfs, StringBuilder sh);

        [DllImport("Encry.DLL", CharSet = CharSet.Ansi)]
        private static extern bool ReadGPSJ(System.Text.StringBuilder nsrsbh, System.Text.StringBuilder skpbh, System.Text.StringBuilder returnValue, int size);


        /// <summary>
        /// 读发票
        /// </summary>
        /// <param name="cxfs">查询方式</param>
        /// <param name="sh">加密后的字符串</param>
        /// <returns></returns>
        public static int ReadInvoice(StringBuilder cxfs, StringBuilder sh)
        {
            return ReadInvoices(cxfs, sh);
        }

        public static SkpInfo SKPXXCX()
        {
            Console.Write("查询税控盘");
            SkpInfo skpInfo = null;
            string strResult = string.Empty;

            StringBuilder sInputInfo = new StringBuilder(500);
            sInputInfo.Append(" <?xml version='1.0' encoding='gbk'?><business comment='税控盘信息查询' id='SKPXXCX'><body yylxdm='1'><input><skpkl>88888888</skpkl></input></body></business>");
            // 1000 characters is the reply room offered to the native call. A longer reply would
            // not fit.
            StringBuilder sOutputInfo = new StringBuilder(1000);

            XmlDocument xml = new XmlDocument();

            try
            {
                // The return code is not checked. Success is inferred from whether the reply
                // parses and has the expected nodes.
                int ret = OperateDisk(sInputInfo, sOutputInfo);

                // A missing or empty reply, or any missing output node, throws. The catch below
                // turns that into a null result, so callers must check for null.
                xml.LoadXml(sOutputInfo.ToString());
                Console.Write(sOutputInfo.ToString());

                skpInfo = new SkpInfo();

                XmlNode xn = xml.SelectSingleNode("business/body/output/nsrsbh");
                skpInfo.nsrsbh = xn.InnerText;

                xn = xml.SelectSingleNode("business/body/output/skpbh");
                skpInfo.skpbh = xn.InnerText;

                xn = xml.SelectSingleNode("business/body/output/nsrmc");
                skpInfo.nsrmc = xn.InnerText;

                xn = xml.SelectSingleNode("business/body/output/swjgdm");
                skpInfo.swjgdm = xn.InnerText;

                xn = xml.SelectSingleNode("business/body/output/swjgmc");
                skpInfo.swjgmc = xn.InnerText;

                xn = xml.SelectSingleNode("business/body/output/blxx");
                //判断一般纳税人类型还是小规模纳税人类型
                if (xn.InnerText.Length > 6)
                {
                    string strType = xn.InnerText.Substring(4, 2);
                    if (strType == "01")
                        skpInfo.nsrlx = "2";
                    if (strType == "08")
                        skpInfo.nsrlx = "1";
                }
                

                xn = xml.SelectSingleNode("business/body/output/returncode");
                skpInfo.returncode = xn.InnerText;

                xn = xml.SelectSingleNode("business/body/output/returnmsg");
                skpInfo.returnmsg = xn.InnerText;
            }
            catch (Exception)
            {
                skpInfo = null;
            }
            return skpInfo;
        }

        public static SkpInfo SKSBBH()
        {
            SkpInfo skpInfo = null;
            string strResult = string.Empty;

            StringBuilder sInputInfo = new StringBuilder(500);
            // The device-number request sends an empty input element. Only skpbh is read back.
            sInputInfo.Append(" <?xml version='1.0' encoding='gbk'?><business comment='税控设备编号' id='SKSBBH'><body yylxdm='1'><input></input></body></business>");
            StringBuilder sOutputInfo = new StringBuilder(1000);

            XmlDocument xml = new XmlDocument();

            try
            {
                int ret = OperateDisk(sInputInfo, sOutputInfo);

                xml.LoadXml(sOutputInfo.ToString());

                skpInfo = new SkpInfo();

                XmlNode xn = xml.SelectSingleNode("business/body/output/skpbh");
                skpInfo.skpbh = xn.InnerText;
            }
            catch (Exception)
            {
                skpInfo = null;
            }
            return skpInfo;
        }

        #region 动态调用Encry.dll方法示范代码

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int ReadInvoicesDynamic(int startYear, int startMonth, int startDay, int endYear, int endMonth, int endDay, StringBuilder sh);

        /// <summary>
        /// 动态调用本动态链接库实现将文件服务器下载下来的电子化发票文件解密
        /// </summary>
        /// <param name="startYear">年,如：2010</param>
        /// <param name="startMonth">月,如：10</param>
        /// <param name="startDay">日,如：7</param>
        /// <param name="sh">加密后的字符串</param>
        /// <returns>成功返回0，有错误返回错误信息代码</returns>
        public static int ReadInvoiceDynamic(int startYear, int startMonth, int startDay, int endYear, int endMonth, int endDay, StringBuilder sh)
        {
            int iRtn = 0;

            // Setting the working directory to the application folder lets Encry.dll find files it
            // loads by relative path.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            //加载指定的Encry.dll
            hModule = NativeMethod.LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "\\Encry.dll");

            //获取方法指针
            IntPtr proc = NativeMethod.GetProcAddress(hModule, "ReadInvoices");

            //转换为方法
            var proc1 = (ReadInvoicesDynamic)Marshal.GetDelegateForFunctionPointer(proc, typeof(ReadInvoicesDynamic));

            //使用方法
            iRtn = proc1(startYear, startMonth, startDay, endYear, endMonth, endDay, sh);
            
            // The library is freed only on the normal path. An exception in the call above leaves
            // it loaded.
            NativeMethod.FreeLibrary(hModule);
            return iRtn;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int ReadGPSJDynamic(StringBuilder sh, System.Text.StringBuilder skpbh);

        /// <summary>
        /// Takes the same four arguments as the statically imported ReadGPSJ and returns its
        /// result.
        /// </summary>
        public static bool ReadGPSJs(System.Text.StringBuilder nsrsbh, System.Text.StringBuilder skpbh, System.Text.StringBuilder returnValue, int returnSize)
        {
            bool readResult = false;
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            //加载指定的Encry.dll
            hModule = NativeMethod.LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "\\Encry.dll");

            //获取方法指针
            IntPtr proc = NativeMethod.GetProcAddress(hModule, "ReadInvoices");

            //转换为方法
            var proc1 = (ReadGPSJDynamic)Marshal.GetDelegateForFunctionPointer(proc, typeof(ReadGPSJDynamic));

            //使用方法
            readResult = ReadGPSJ(nsrsbh, skpbh, returnValue, returnSize);

            NativeMethod.FreeLibrary(hModule);
            return readResult;
        }

        #endregion
    }
}
