using MelreMex.Model;
using MelreMex.NetworkService;
using System.Collections.Generic;

namespace MelreMex {
    /// <summary>
    /// Passed to IInvoiceStorage.GetStartDateAndEndDate together with a tax number. Numbering
    /// starts at 1, so an unset value of 0 matches no member.
    /// </summary>
    public enum KPRJLX
    {
        JSP = 1,
        SKP = 2,
        /// <summary>
        /// Unknown must be chosen explicitly; it is not the default value. Adding members after it
        /// keeps the existing numbers unchanged.
        /// </summary>
        Unknown = 3,
        /// <summary>
        /// 黑盘: the SKP disk, read through skpc.
        /// </summary>
        BPJ = SKP,
        /// <summary>
        /// 白盘: the JSP tax card.
        /// </summary>
        KPJ = JSP
    }
}

namespace MelreMex.Sqlite {
    /// <summary>
    /// Interface to invoice storage service
    /// </summary>
    public interface IInvoiceStorage {

        /// <summary>
        /// Acquire Invoices for uploading from sqlite.
        /// </summary>
        List<InvoiceInfo> GetUntreatedInvoices();


        /// <summary>
        /// 向SQLite数据库添加 发票数据
        /// Storing all invoices to the service local database.
        /// </summary>
        /// <param name="invoice"></param>
        /// <param name="isOverwriteLocalData">是否覆盖 本地数据</param>
        /// <returns></returns>
        bool Create(InvoiceInfo invoice, bool isOverwriteLocalData);

        /// <summary>
        /// Set the status of invoice to success as uploaded.
        /// </summary>
        /// <returns></returns>
        bool SetSuccessUploadFlag(InvoiceKey invoiceKey);

        /// <summary>
        /// Set the status of invoice to upploading after posting.
        /// </summary>
        /// <returns></returns>
        bool SetUploadingFlag(InvoiceKey invoiceKey);

        /// <summary>
        /// Set the status of invoice to fail if upload fails.
        /// </summary>
        /// <returns></returns>
        bool SetFailUploadFlag(InvoiceKey invoiceKey);

        /// <summary>
        /// Store the credited invoice into sqlite.
        /// </summary>
        /// <returns></returns>
        bool InvoiceCancellation(InvoiceInfo invoice);

        /// <summary>
        /// Get the latest kprq in obnelix webservice and sqlite database.
        /// </summary>
        /// <param name="sh"></param>
        /// <param name="kprjLx"></param>
        /// <returns></returns>
        System.Tuple<string, string> GetStartDateAndEndDate(string sh, KPRJLX kprjLx, bool isReadSKP);

        /// <summary>
        /// 删除发票数据
        /// </summary>
        bool DeleteInvoice(InvoiceInfo invoice);
    }
}
