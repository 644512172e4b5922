/*
 * Lists the CRM permission level names as a single enum in which no member has an explicit value.
 */
namespace DalmeVel.Services
{
    /// <summary>
    /// crm 权限级别
    /// </summary>
    public enum UserRole
    {
        /// <summary>
        /// Values are implicit ints in declaration order: ADMIN_BOSS is 0 and YINGHANG_BOSS, the
        /// 64th member, is 63. Inserting, removing or reordering members therefore changes the
        /// number of every later member and of anything stored or compared as an int.
        /// </summary>
        ADMIN_BOSS,
        CRM_ZGS_CEO,
        CRM_ZGS_CPZY,
        CRM_ZGS_DQZ,
        CRM_ZGS_DQZ_HY,
        CRM_ZGS_GJCW,
        CRM_ZGS_KFJL,
        CRM_ZGS_KFZY,
        CRM_ZGS_KJYYBMJL,
        CRM_ZGS_KJYYJL,
        CRM_ZGS_KJYYZJ,
        CRM_ZGS_QDJL,
        CRM_ZGS_QDJL_HY,
        CRM_ZGS_QDZJ,
        CRM_ZGS_QDZJ_HY,
        CRM_ZGS_QKSH,
        CRM_ZGS_SJYY,
        CRM_ZGS_SSPXZG,
        CRM_ZGS_XSLL,
        CRM_ZGS_YXVP,
        CRM_ZGS_YYJL,
        CRM_ZGS_YYSF_FGS,
        CRM_ZGS_YYSF_HY,
        CRM_ZGS_YYSF_JMS,
        CRM_ZGS_YYZJ,
        CRM_ZGS_YYZY,
        CRM_ZGS_ZCZL,
        CSZSSQ_BOSS,
        GRRD_BOSS,
        GZPC_BOSS,
        LBZSK_BOSS,
        OPERTION_BOSS,
        PORTAL_ADMIN,
        PORTAL_ADMIN_GWS,
        PORTAL_BMJL,
        PORTAL_CSGW_GWS,
        PORTAL_CWRY,
        PORTAL_CWRY_GWS,
        PORTAL_GSGW_GWS,
        PORTAL_JGFZR,
        PORTAL_JGFZR_GWS,
        PORTAL_KJJL_GWS,
        PORTAL_KJZG_GWS,
        PORTAL_KJZL_GWS,
        PORTAL_QTRY_GWS,
        PORTAL_QYZ,
        PORTAL_QYZ_GWS,
        PORTAL_SJRY,
        PORTAL_SJRY_GWS,
        PORTAL_WQZG_GWS,
        PORTAL_WQZL_GWS,
        PORTAL_XSGW_GWS,
        PORTAL_XSJL_GWS,
        PORTAL_XSZG_GWS,
        PORTAL_XSZL_GWS,
        PORTAL_YXRY,
        PORTAL_ZBKJ,
        PORTAL_ZBKJ_GWS,
        PORTAL_ZL,
        PORTAL_ZYSJYY_GWS,
        PRODUCT_BOSS,
        PORTAL_ZZZL_GWS,
        ZLFZB_BOSS,
        /// <summary>
        /// Parsing a string into this enum with Enum.Parse must match these names exactly,
        /// including case, unless ignoreCase is passed.
        /// </summary>
        YINGHANG_BOSS
    }
}
