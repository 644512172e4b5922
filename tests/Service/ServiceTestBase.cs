using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using Common.Utilities;
using DalmeVel.Models;
using MelreMex;
using MelreMex.Model;
using MelreMex.NetworkService;
using MelreMex.Sqlite;
using Xunit;

namespace Tests.Service
{
    /// <summary>
    /// The extraction service hosted as mono-service hosts it: OnStart and OnStop, and the timer callbacks called as
    /// the timers call them.
    /// </summary>
    public class ServiceHost : InvoiceExtractionService
    {
        public void Start()
        {
            OnStart(new string[0]);
        }

        public bool Stopped { get; private set; }

        public void Stop()
        {
            Stopped = true;
            OnStop();
        }

        /// <summary>ExtractionTimer_Elapsed, ScanPjsbTimer_Elapsed or LoginCheckTimer_Elapsed.</summary>
        public void Tick(string callback)
        {
            typeof(InvoiceExtractionService).GetMethod(callback, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, new object[] { this, null });
        }
    }

    /// <summary>
    /// Each test starts from empty service tables in the test output's Ftsp.db (users, the client's table, stays), no
    /// System.ini, no session and no device, with the service pointed at the server stand-in; its input files go into a
    /// folder of its own.
    /// </summary>
    [Collection("Server")]
    public abstract class ServiceTestBase : IDisposable
    {
        /// <summary>A user of the stand-in's seed.</summary>
        protected const string User = "kuaiji01";

        protected const string UserPassword = "Abc12345";

        protected static readonly string Ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "System.ini");

        protected readonly ServerFixture Server;

        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "service-" + Guid.NewGuid().ToString("N"));

        private readonly List<ServiceHost> hosts = new List<ServiceHost>();

        /// <summary>The SKP reader moves the working directory into the software's folder.</summary>
        private readonly string workingDirectory = Environment.CurrentDirectory;

        protected ServiceTestBase(ServerFixture server)
        {
            Server = server;
            AppData.BaseUrl = server.BaseUrl;
            AppData.ConnName = ConnName.SQLite;
            AppData.Token = AppData.UserName = AppData.PassWord = null;
            AppData.NsrsbhOnLine = AppData.InvoiceSoftwarePaths = string.Empty;
            AppData.IsSKTG = false;
            AppData.ExtractedDBTodayList.Clear();
            AppData.ExtractedSkpTodayList.Clear();
            Environment.SetEnvironmentVariable("DEVICE_FILE", null);
            Util.SoftwarePaths = new List<SoftwarePathInfo>();
            // The client has created Ftsp.db (and its users table) before the service opens it.
            Assert.NotNull(Repositories.DALSQLiteFactory.Instance);
            Assert.NotNull(DALSQLiteFactory.Instance);
            SQLiteHelper.ExecuteNonQuery("delete from invoices; delete from invoice_details; delete from invoices_software_path; delete from pjsb; delete from pjsb_path;");
            // The once-per-install steps (status of every path, the 2018 re-upload) are done.
            Util.UpdateLocks(-2);
            File.Delete(Ini);
            Directory.CreateDirectory(Folder);
        }

        protected ServiceHost NewService()
        {
            var host = new ServiceHost();
            hosts.Add(host);
            return host;
        }

        /// <summary>The user the client saved at its last login, with the password remembered, as its LoginService writes it.</summary>
        protected static void SaveUser()
        {
            string name = User;
            var users = Repositories.DALSQLiteFactory.Instance.CreateUserStorageInstance();
            users.Delete(name);
            users.Create(new User { ID = string.Empty, LoginName = name, Password = global::DalmeVel.Services.LoginService.Encrypt(UserPassword), LastDate = DateTime.Now, IsRememberPassword = "0", IsFirstExtraction = "1", IsInstalledInvoiceExtraction = "0" });
        }

        /// <summary>Logs in as the service does.</summary>
        protected static void LogIn()
        {
            AppData.Token = null;
            var service = new LogonService();
            service.LoginCompleted += (sender, e) => { };
            service.Logon(User, UserPassword);
            Assert.NotNull(AppData.Token);
        }

        protected static List<InvoiceInfo> StoredInvoices()
        {
            var table = SQLiteHelper.ExecuteQuery("select id, fpdm, fphm, fplx, kprq, status, xfsh, zfbz from invoices order by fphm;");
            return table.Rows.Cast<System.Data.DataRow>().Select(r => new InvoiceInfo
            {
                Id = r[0].ToString(), fpdm = r[1].ToString(), fphm = r[2].ToString(), fplx = r[3].ToString(), kprq = r[4].ToString(),
                status = r[5].ToString(), xfsh = r[6].ToString(), zfbz = r[7].ToString(),
                invoiceList = SQLiteHelper.ExecuteQuery("select spmc, spdw, spje from invoice_details where invoice_id='" + r[0] + "' order by fpmxxh;")
                    .Rows.Cast<System.Data.DataRow>().Select(d => new InvoiceDetailInfo { spmc = d[0].ToString(), spdw = d[1].ToString(), spje = d[2].ToString() }).ToList()
            }).ToList();
        }

        /// <summary>
        /// A JSP (金税盘版) installation under Folder\jsp: &lt;sh&gt;.&lt;ext&gt;\bin\cc3268.dll, an SQLite file with the software's
        /// password and its tables XXFP, XXFP_XHQD and XXFP_MX; the path is registered as the service stores it.
        /// </summary>
        protected string JspSoftware(string sh)
        {
            string bin = Path.Combine(Folder, "jsp", sh + ".001", "bin");
            Directory.CreateDirectory(bin);
            string db = Path.Combine(bin, "cc3268.dll");
            Sql(db, "YOUR_DB_PASSWORD", @"CREATE TABLE XXFP (KPRQ TEXT, FPZL TEXT, FPDM TEXT, FPHM TEXT, GFMC TEXT, GFSH TEXT, GFDZDH TEXT, GFYHZH TEXT, HJJE REAL, SLV TEXT, HJSE REAL, SKR TEXT, FHR TEXT, KPR TEXT, MW TEXT, XFMC TEXT, XFSH TEXT, XFDZ TEXT, XFDZDH TEXT, XFYHZH TEXT, KPJH TEXT, BZ TEXT, ZFBZ BOOLEAN, QDBZ BOOLEAN, ZHD TEXT);
CREATE TABLE XXFP_XHQD (FPHM TEXT, FPMXXH INTEGER, SPBH TEXT, SPMC TEXT, GGXH TEXT, JLDW TEXT, SPSM TEXT, SL TEXT, SLV TEXT, JE REAL, SE REAL, DJ TEXT, HSJBZ BOOLEAN, FLBM TEXT);
CREATE TABLE XXFP_MX (FPHM TEXT, FPMXXH INTEGER, SPBH TEXT, SPMC TEXT, GGXH TEXT, JLDW TEXT, SPSM TEXT, SL TEXT, SLV TEXT, JE REAL, SE REAL, DJ TEXT, HSJBZ BOOLEAN, FLBM TEXT);");
            return db;
        }

        /// <summary>An invoice of the JSP software (fpzl s/c/p/j, kprq with its time) with its lines (name, amount) in XXFP_MX.</summary>
        protected static void JspInvoice(string db, string fpzl, string fphm, DateTime kprq, string xfsh, params object[] lines)
        {
            Sql(db, "YOUR_DB_PASSWORD", "INSERT INTO XXFP VALUES(@p0, @p1, '3100', @p2, '买方公司', '91310000BUYER0001', '上海 021', '银行 001', 100, '0.13', 13, '收', '复', '开', 'mw', '卖方公司', @p3, '上海', '上海 021', '银行 002', '0', '', 0, 0, 'ZH1');",
                kprq.ToString("yyyy-MM-dd HH:mm:ss"), fpzl, fphm, xfsh);
            for (int i = 0; i < lines.Length; i += 2)
            {
                Sql(db, "YOUR_DB_PASSWORD", "INSERT INTO XXFP_MX VALUES(@p0, @p1, 'SP1', @p2, 'GG', '个', '', '1', '0.13', @p3, 1, '1', 0, 'FL');", fphm, i / 2 + 1, lines[i], lines[i + 1]);
            }
        }

        /// <summary>
        /// An SKP (税控盘版) installation under Folder\skp: &lt;sh&gt;\&lt;12-digit disk number&gt;.dat, an SQLite file with the
        /// software's tables zzs_fpkj, zzs_fpkj_mx, zzs_fpkj_qd and jdc_fpkj (kprq as OLE date, its fraction the time).
        /// </summary>
        protected string SkpSoftware(string sh)
        {
            string data = Path.Combine(Folder, "skp", sh);
            Directory.CreateDirectory(data);
            string db = Path.Combine(data, "661500000001.dat");
            Sql(db, null, @"CREATE TABLE zzs_fpkj (fpdm TEXT, fphm TEXT, fpzl_dm TEXT, gf_nsrmc TEXT, gf_nsrsbh TEXT, gf_dzdh TEXT, gf_yhzh TEXT, hjje REAL, se REAL, kprq REAL, skr TEXT, fhr TEXT, kpr TEXT, skm TEXT, xf_nsrmc TEXT, xf_nsrsbh TEXT, xf_dzdh TEXT, xf_yhzh TEXT, kpjh TEXT, bz TEXT, fpzt TEXT, qdbz TEXT);
CREATE TABLE zzs_fpkj_mx (fpdm TEXT, fphm TEXT, spbm TEXT, spmc TEXT, ggxh TEXT, jldw TEXT, spsm TEXT, spsl TEXT, sl TEXT, je REAL, se REAL, spdj TEXT, hsbz TEXT, fpmxxh TEXT);
CREATE TABLE zzs_fpkj_qd (fpdm TEXT, fphm TEXT, spbm TEXT, spmc TEXT, ggxh TEXT, jldw TEXT, spsm TEXT, spsl TEXT, sl TEXT, je REAL, se REAL, spdj TEXT, hsbz TEXT, fpmxxh TEXT);
CREATE TABLE jdc_fpkj (fpdm TEXT, fphm TEXT, ghdw TEXT, gfnsrsbh TEXT, bhsj REAL, zzssl TEXT, zzsse REAL, kprq REAL, kpr TEXT, skm TEXT, xf_nsrmc TEXT, xf_nsrsbh TEXT, xf_dz TEXT, xf_khyh TEXT, bz TEXT, fpzt TEXT, cllx TEXT, cpxh TEXT, fdjhm TEXT);");
            return db;
        }

        /// <summary>A VAT invoice of the SKP software (fpzl_dm 004/007/026) with one line, or a vehicle invoice (jdc).</summary>
        protected static void SkpInvoice(string db, string fpzlDm, string fphm, DateTime kprq, string xfsh)
        {
            if (fpzlDm == "jdc")
            {
                Sql(db, null, "INSERT INTO jdc_fpkj VALUES('5000', @p0, '买方', '91500000BUYER0001', 200, '0.13', 26, @p1, '开', 'skm', '卖方', @p2, '重庆', '银行', '', '0', '轿车', 'X1', 'E123');", fphm, kprq.ToOADate(), xfsh);
                return;
            }
            Sql(db, null, "INSERT INTO zzs_fpkj VALUES('5000', @p0, @p1, '买方', '91500000BUYER0001', '重庆', '银行', 100.5, 13, @p2, '收', '复', '开', 'skm', '卖方', @p3, '重庆', '银行', '0', '', '0', '0');", fphm, fpzlDm, kprq.ToOADate(), xfsh);
            Sql(db, null, "INSERT INTO zzs_fpkj_mx VALUES('5000', @p0, 'SP1', '服务费', 'GG', '次', '', '1', '0.13', 100.5, 13, '100.5', '0', '1');", fphm);
        }

        /// <summary>Registers installed software as InitKprjInfo stores it.</summary>
        protected void Register(string sh, string kprjLx)
        {
            string path = Path.Combine(Folder, kprjLx == "1" ? "jsp" : "skp");
            DALSQLiteFactory.Instance.CreateSoftwarePathStorage().Create(new List<SoftwarePathInfo>
            {
                new SoftwarePathInfo { path = path, sh = sh, extension = kprjLx == "1" ? "001" : "dat", kprjLx = kprjLx }
            });
        }

        protected static void Sql(string db, string password, string sql, params object[] values)
        {
            using (var connection = new SQLiteConnection("Data Source=" + db + (password == null ? string.Empty : ";Password=" + password)))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    }
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>What the stand-in stored for path whose field (a JSON object or list of objects) has key=value.</summary>
        protected List<Dictionary<string, object>> Stored(string path, string field, string key, string value)
        {
            return Server.Store(path).SelectMany(r => r[field] as object[] ?? new[] { r[field] })
                .OfType<Dictionary<string, object>>().Where(item => item.ContainsKey(key) && Convert.ToString(item[key]) == value).ToList();
        }

        public void Dispose()
        {
            foreach (var host in hosts.Where(h => !h.Stopped))
            {
                host.Stop();
            }
            Environment.CurrentDirectory = workingDirectory;
            Directory.Delete(Folder, true);
        }
    }
}
