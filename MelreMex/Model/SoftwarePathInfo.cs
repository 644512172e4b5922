namespace MelreMex.Model
{
    /// <summary>
    /// Class SoftwarePathInfo.
    /// </summary>
    public class SoftwarePathInfo
    {

        /// <summary>
        /// 软件安装路径
        /// </summary>
        /// <value>The path.</value>
        public string path { get; set; }


        /// <summary>
        /// 企业税号
        /// </summary>
        /// <value>The sh.</value>
        public string sh { get; set; }


        /// <summary>
        /// 数据库文件扩展名
        /// </summary>
        /// <value>The extension.</value>
        public string extension { get; set; }


        /// <summary>
        /// 发票软件类型1增值开#非增值开#其他
        /// </summary>
        /// <value>The kprj lx.</value>
        public string kprjLx { get; set; }



        /// <summary>
        /// 是否能读取税控盘(0:否,1:是)
        /// </summary>
        /// <value>The read sk p status.</value>
        public string readSkpStatus { get; set; }

        /// <summary>
        /// 采集上次时间
        /// </summary>
        /// <value>The last read time.</value>
        public string lastReadTime { get; set; }


        /// <summary>
        /// Gets or sets the skpbh.
        /// </summary>
        /// <value>The skpbh.</value>
        public string skpbh { get; set; }




        /// <summary>
        /// 纳税人机构代码
        /// </summary>
        /// <value>The swjgdm.</value>
        public string swjgdm { get; set; }

        /// <summary>
        /// 纳税人机构名称
        /// </summary>
        /// <value>The swjgmc.</value>
        public string swjgmc { get; set; }

        /// <summary>
        /// 企业登记注册类型
        /// </summary>
        /// <value>The nsrd lx.</value>
        public string nsrxz { get; set; }
    }
}
