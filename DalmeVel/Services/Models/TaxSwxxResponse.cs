namespace DalmeVel.Services.Models
{
    using System.Collections.Generic;

    using DalmeVel.Models;

    /// <summary>
    /// 税务账套信息 响应信息。
    /// </summary>
    public class TaxSwxxResponse : ResponseBase
    {
        /// <summary>
        /// Gets or sets data.
        /// </summary>
        public TaxData data { get; set; }

        /// <summary>
        /// Page envelope for the account list; total and the paging fields arrive as strings and
        /// must be parsed by callers.
        /// </summary>
        public class TaxData
        {
            /// <summary>
            /// 客户列表
            /// </summary>
            public List<TaxSwxxInfo> list { get; set; }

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
    /// 税务账套信息。
    /// </summary>
    public class TaxSwxxInfo
    {
        /// <summary>
        /// 客户ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 证件信息ID
        /// </summary>
        public string zjZjxxId { get; set; }

        /// <summary>
        /// 完成度
        /// </summary>
        public string pgwc { get; set; }

        /// <summary>
        /// 客户编号
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 行政区划编码
        /// </summary>
        public string infraAreaCode { get; set; }

        /// <summary>
        /// 企业类型
        /// </summary>
        public string qylxCode { get; set; }

        /// <summary>
        /// 所属行业
        /// </summary>
        public string industry { get; set; }

        /// <summary>
        /// 注册行政区划编码
        /// </summary>
        public string registerAreaCode { get; set; }

        /// <summary>
        /// 法定代表人
        /// </summary>
        public string legalPerson { get; set; }

        /// <summary>
        /// 统一信用代码或者营业执照号
        /// </summary>
        public string identificationNo { get; set; }

        /// <summary>
        /// 联系地址
        /// </summary>
        public string address { get; set; }

        /// <summary>
        /// 合同服务状态
        /// </summary>
        public string htFwzt { get; set; }

        /// <summary>
        /// 托管服务企业审核人ID
        /// </summary>
        public string qyzUserId { get; set; }

        /// <summary>
        /// 企业自助服务状态
        /// </summary>
        public string fwStatus { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string contact { get; set; }

        /// <summary>
        /// 省份编码
        /// </summary>
        public string areaCode { get; set; }

        /// <summary>
        /// 企业所得税纳税人类型
        /// </summary>
        public string qynslx { get; set; }

        /// <summary>
        /// 增值税纳税人类型
        /// </summary>
        public string zzsnslx { get; set; }

        /// <summary>
        /// 参考企业类型
        /// </summary>
        public string ckqyLx { get; set; }

        /// <summary>
        /// 客户全拼
        /// </summary>
        public string khPyAll { get; set; }

        /// <summary>
        /// 客户拼音缩写
        /// </summary>
        public string khPySzm { get; set; }

        /// <summary>
        /// 是否是落地企业
        /// </summary>
        public string qyLd { get; set; }

        /// <summary>
        /// 企业等级  
        /// </summary>
        public string vipLevel { get; set; }

        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string nsrsbh { get; set; }

        /// <summary>
        /// 状态表
        /// </summary>
        public Ztinfo ztxx { get; set; }

        /// <summary>
        /// 登陆账户信息
        /// </summary>
        public List<KhDsfXtzh> obnelixKhDsfXtzhList { get; set; }

        /// <summary>
        /// 审核类型。
        /// （0，未审核；1，审核通过；2，打回修改；3，审核失败(由用户原因造成的)）
        /// </summary>
        public string shLx { get; set; }
    }

    /// <summary>
    /// 登陆账户信息。
    /// </summary>
    public class KhDsfXtzh
    {
        /// <summary>
        /// 纳税主体与第三方系统账户-账户ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 维护人-用户ID
        /// </summary>
        public string createUser { get; set; }

        /// <summary>
        /// 更新人-用户ID
        /// </summary>
        public string updateUser { get; set; }

        /// <summary>
        /// 客户基本信息ID
        /// </summary>
        public string khKhxxId { get; set; }

        /// <summary>
        /// 系统类型
        /// </summary>
        public string xtlxCode { get; set; }

        /// <summary>
        /// 账户名
        /// </summary>
        public string username { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string password { get; set; }

        /// <summary>
        /// 数字证书
        /// </summary>
        public string certificate { get; set; }

        /// <summary>
        /// 登录表数据
        /// </summary>
        public string bz { get; set; }
    }
}
