// Stand-in for the client's plug-ins (SelbeVan.dll, CustomerInfo.dll), which can't be had: the program loads it
// through PluginManager.LoadMainWindowPlugin. It is not the real plug-in: it holds the local customers of a file it
// is given (environment variable PLUGIN_CUSTOMERS: a JSON object of taxpayer ID -> CustomerDetail) and gives the
// client's main window one tab with its menu.
namespace PluginStub
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Web.Script.Serialization;
    using System.Windows;
    using System.Windows.Controls;
    using DalmeVel;
    using DalmeVel.Models;
    using DalmeVel.Services;
    using DalmeVel.Ui;

    /// <summary>
    /// The local customers: taxpayer IDs and their details, read from the file named by PLUGIN_CUSTOMERS.
    /// </summary>
    public class CustomerManager : ICustomerManager
    {
        public List<string> GetLocalTaxpayerIDs()
        {
            return Read().Keys.ToList();
        }

        public CustomerDetail GetCustomerDetailByTexpayerID(string texpayerID)
        {
            Read().TryGetValue(texpayerID, out CustomerDetail detail);
            return detail;
        }

        private static Dictionary<string, CustomerDetail> Read()
        {
            string file = Environment.GetEnvironmentVariable("PLUGIN_CUSTOMERS");
            return string.IsNullOrEmpty(file) || !File.Exists(file)
                ? new Dictionary<string, CustomerDetail>()
                : new JavaScriptSerializer().Deserialize<Dictionary<string, CustomerDetail>>(File.ReadAllText(file));
        }
    }

    /// <summary>
    /// One tab listing the customers the main window hands over, with one menu.
    /// </summary>
    public class MainWindowPlugin : IPlugin
    {
        public List<TabItem> TabItems { get; set; } = new List<TabItem> { new TabItem { Header = "客户" } };

        public Grid DetailPage { get; set; }

        public Window ParentWindow { get; set; }

        public List<Menu> MenuItems { get; set; } = new List<Menu> { new Menu { Items = { new MenuItem { Header = "客户" } } } };

        public UserControl UserDefinitionControl { get; set; }

        public event EventHandler<ServiceEventArgs<List<Customer>>> LoadDataCompleted;

        public event EventHandler<ServiceEventArgs<bool>> LogoutCompleted;

        public event EventHandler<ServiceEventArgs<bool>> CheckUpdateCompleted;

        public event EventHandler<ServiceEventArgs<bool>> UnLoginCompleted;

        public void LoadDataAsync(List<Customer> customers = null)
        {
            TabItems[0].Content = new ListBox { ItemsSource = customers, DisplayMemberPath = "name" };
            LoadDataCompleted?.Invoke(this, new ServiceEventArgs<List<Customer>>(customers));
        }

        public void LogOutSuccessAsync()
        {
            LogoutCompleted?.Invoke(this, new ServiceEventArgs<bool>(true));
        }
    }
}
