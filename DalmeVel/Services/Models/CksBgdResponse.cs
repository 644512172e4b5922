namespace DalmeVel.Services.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// 出口税报关单信息查询接口返回参数。
    /// </summary>
    public class CksBgdResponse : ResponseBase
    {
        /// <summary>
        /// 数据。
        /// </summary>
        public CksBgdData data { get; set; }

        /// <summary>
        /// 报关单查询数据。
        /// </summary>
        public class CksBgdData
        {
            /// <summary>
            /// 报关单列表
            /// </summary>
            public List<CksBgd> list { get; set; }

            /// <summary>
            /// 总数
            /// </summary>
            public string total { get; set; }

            /// <summary>
            /// 页索引
            /// </summary>
            public string index { get; set; }

            /// <summary>
            /// 页索引
            /// </summary>
            public string pageIndex { get; set; }

            /// <summary>
            /// 页大小
            /// </summary>
            public string pageSize { get; set; }
        }
    }

    /// <summary>
    /// 报关单
    /// </summary>
    public class CksBgd
    {
        /// <summary>
        /// 报关单编号 
        /// </summary>
        public string bgdNo { get; set; }

        /// <summary>
        /// 海关代码 
        /// </summary>
        public string hgdjcNo { get; set; }

        /// <summary>
        /// 核销单号 
        /// </summary>
        public string hxdNo { get; set; }

        /// <summary>
        /// 离境日期 
        /// </summary>
        public string ljDate { get; set; }

        /// <summary>
        /// 商品序号 
        /// </summary>
        public string spxh { get; set; }

        /// <summary>
        /// 海关代码 
        /// </summary>
        public string cmcode { get; set; }

        /// <summary>
        /// 商品名称 
        /// </summary>
        public string hgcmname { get; set; }

        /// <summary>
        /// 法定计量单位 
        /// </summary>
        public string fdUnit { get; set; }

        /// <summary>
        /// 法定计量数量 
        /// </summary>
        public string fdQnt { get; set; }

        /// <summary>
        /// 第二计量单位 
        /// </summary>
        public string fd2Unit { get; set; }

        /// <summary>
        /// 第二计量数量 
        /// </summary>
        public string fd2Qnt { get; set; }

        /// <summary>
        /// 成交计量单位 
        /// </summary>
        public string cjUnit { get; set; }

        /// <summary>
        /// 成交计量数量 
        /// </summary>
        public string cjQnt { get; set; }

        /// <summary>
        /// 成交方式 
        /// </summary>
        public string cjType { get; set; }

        /// <summary>
        /// 成交币种 
        /// </summary>
        public string ybBz { get; set; }

        /// <summary>
        /// 汇率 
        /// </summary>
        public string ybJHl { get; set; }

        /// <summary>
        /// 成交总价 
        /// </summary>
        public string ybAmt { get; set; }

        /// <summary>
        /// 运费币种 
        /// </summary>
        public string yfBz { get; set; }

        /// <summary>
        /// 运费汇率 
        /// </summary>
        public string yfHl { get; set; }

        /// <summary>
        /// 运费标志 
        /// </summary>
        public string yf { get; set; }

        /// <summary>
        /// 运费币制 
        /// </summary>
        public string yfType { get; set; }

        /// <summary>
        /// 运费数 
        /// </summary>
        public string yfQnt { get; set; }

        /// <summary>
        /// 保费币种 
        /// </summary>
        public string bfBz { get; set; }

        /// <summary>
        /// 保费汇率 
        /// </summary>
        public string bfHl { get; set; }

        /// <summary>
        /// 保费标志 
        /// </summary>
        public string bf { get; set; }

        /// <summary>
        /// 保费币制 
        /// </summary>
        public string bfType { get; set; }

        /// <summary>
        /// 杂费币种 
        /// </summary>
        public string zfBz { get; set; }

        /// <summary>
        /// 杂费汇率 
        /// </summary>
        public string zfHl { get; set; }

        /// <summary>
        /// 杂费标志 
        /// </summary>
        public string zf { get; set; }

        /// <summary>
        /// 杂费币制 
        /// </summary>
        public string zfType { get; set; }

        /// <summary>
        /// 贸易方式 
        /// </summary>
        public string myType { get; set; }

        /// <summary>
        /// 合同编号 
        /// </summary>
        public string htNo { get; set; }

        /// <summary>
        /// 生效标志 
        /// </summary>
        public string sxflag { get; set; }

        /// <summary>
        /// 运输工具 
        /// </summary>
        public string tranfName { get; set; }

        /// <summary>
        /// 免税征收原因 
        /// </summary>
        public string msYy { get; set; }

        /// <summary>
        /// 本币总价  
        /// </summary>
        public string rmbAmt { get; set; }

        /// <summary>
        /// 申报状态
        /// </summary>
        public string sbztDm { get; set; }

        /// <summary>
        /// 装载方式 
        /// </summary>
        public string trafName { get; set; }

        /// <summary>
        /// 离岸价 
        /// </summary>
        public string usdAmt { get; set; }

        /// <summary>
        /// 征收原因 
        /// </summary>
        public string zsYy { get; set; }

        /// <summary>
        /// 原币FOB价 
        /// </summary>
        public string ybFob { get; set; }

        /// <summary>
        /// 规格型号 
        /// </summary>
        public string spggxh { get; set; }
    }
}
