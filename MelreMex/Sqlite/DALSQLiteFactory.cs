namespace MelreMex.Sqlite
{
    /// <summary>
    /// 服务的数据层工厂。Its first use creates the tables the service keeps in Ftsp.db (users is the client's);
    /// the column order is the one the positional SQL of the storages needs.
    /// </summary>
    public class DALSQLiteFactory
    {
        private const string CREATE_SCRIPT = @"CREATE TABLE IF NOT EXISTS invoices (id TEXT, fpdm TEXT, fphm TEXT, fplx TEXT, gfmc TEXT, gfsh TEXT, gfdz TEXT, gfyh TEXT, kpje TEXT, kpsl TEXT, kpse TEXT, kprq TEXT, skr TEXT, fhr TEXT, kpr TEXT, mw TEXT, xfmc TEXT, xfsh TEXT, xfdz TEXT, xfyh TEXT, kpjh TEXT, bz TEXT, zfbz TEXT, qdbz TEXT, billCode TEXT, createdDate TEXT, status TEXT, extractedDate TEXT);
CREATE TABLE IF NOT EXISTS invoice_details (id TEXT, invoice_id TEXT, spbm TEXT, spmc TEXT, spgg TEXT, spdw TEXT, spsm TEXT, spsl TEXT, spslv TEXT, spje TEXT, spse TEXT, spdj TEXT, hsjbj TEXT, zkhbj TEXT, flbm TEXT, fpmxxh TEXT);
CREATE TABLE IF NOT EXISTS invoices_software_path (path TEXT, sh TEXT, extension TEXT, kprjLx TEXT, readSkpStatus TEXT, lastReadTime TEXT, skpbh TEXT, swjgdm TEXT, swjgmc TEXT, nsrxz TEXT);
CREATE TABLE IF NOT EXISTS pjsb (id TEXT, smjbh TEXT, smybhmc TEXT, sczt TEXT, fileId TEXT, imagepath TEXT, filename TEXT, smdate TEXT, createdate TEXT, uploaddate TEXT);
CREATE TABLE IF NOT EXISTS pjsb_path (path TEXT);
CREATE TABLE IF NOT EXISTS locks (value INTEGER);";

        private static readonly object LockHelper = new object();
        private static volatile DALSQLiteFactory instance = null;

        private DALSQLiteFactory()
        {
            SQLiteHelper.ExecuteNonQuery(CREATE_SCRIPT);
        }

        public static DALSQLiteFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (LockHelper)
                    {
                        if (instance == null)
                        {
                            instance = new DALSQLiteFactory();
                        }
                    }
                }
                return instance;
            }
        }

        public IInvoiceStorage CreateInvoiceStorageInstance()
        {
            return new InvoiceStorage();
        }

        public IPJSBStorage CreatePJSBStorage()
        {
            return new PjsbStorage();
        }

        public ISoftwarePathStorage CreateSoftwarePathStorage()
        {
            return new SoftwarePathStorage();
        }

        public IUserStorage CreateUserStorageInstance()
        {
            return new UserStorage();
        }
    }
}
