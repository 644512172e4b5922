/*
 * Holds a helper that releases a COM object used for Excel work.
 */
using System;
using DalmeVel.Models;
using Repositories;
using DalmeVel.Utilities;


namespace DalmeVel.Services
{
    class ExcelImportService
    {
        #region - 释放Excel资源 -
        private void ReleaseCOM(Object pObj)
        {
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(pObj);
            }
            catch
            {
                // Any failure during release is replaced by an ArgumentException with a fixed
                // message.
                throw new ArgumentException("释放资源时发生错误！");
            }
            finally
            {
                pObj = null;
            }
        }
        #endregion
    }
}
