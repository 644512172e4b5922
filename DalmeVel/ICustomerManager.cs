using System.Collections.Generic;
using DalmeVel.Models;

namespace DalmeVel
{
    /// <summary>
    /// Taxpayer IDs are the lookup key; IDs from GetLocalTaxpayerIDs can be fed to the detail
    /// lookup.
    /// </summary>
    public interface ICustomerManager
    {
        /// <summary>
        /// 本地纳税人识别号
        /// </summary>
        /// <returns></returns>
        List<string> GetLocalTaxpayerIDs();
        /// <summary>
        /// 获得客户细节
        /// </summary>
        /// <param name="texpayerID">纳税人识别号</param>
        /// <returns>客户细节</returns>
        CustomerDetail GetCustomerDetailByTexpayerID(string texpayerID);
    }
}
