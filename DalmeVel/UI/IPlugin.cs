using DalmeVel.Models;
using DalmeVel.Services;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DalmeVel.Ui
{
    /// <summary>
    /// 插件接口
    /// </summary>
    public interface IPlugin
    {
        /// <summary>
        /// Tabitems cooresponding to this module
        /// </summary>
        List<TabItem> TabItems { get; set; }

        /// <summary>
        /// Detail page for tab item
        /// </summary>
        Grid DetailPage { set; get; }

        /// <summary>
        /// Parent window for dynamic window
        /// </summary>
        Window ParentWindow { get; set; }

        /// <summary>
        /// Menu items corrosponding to this module
        /// </summary>
        List<Menu> MenuItems { get; set; }

        /// <summary>
        /// User definition control
        /// </summary>
        UserControl UserDefinitionControl { get; set; }

        /// <summary>
        /// Load data
        /// </summary>
        void LoadDataAsync(List<Customer> customers = null);

        /// <summary>
        /// Load data completed event
        /// </summary>
        event EventHandler<ServiceEventArgs<List<Customer>>> LoadDataCompleted;

        /// <summary>
        /// Logout success
        /// </summary>
        void LogOutSuccessAsync();

        /// <summary>
        /// Logout success event
        /// </summary>
        event EventHandler<ServiceEventArgs<bool>> LogoutCompleted;

        /// <summary>
        /// Check update completed event
        /// </summary>
        event EventHandler<ServiceEventArgs<bool>> CheckUpdateCompleted;

        /// <summary>
        /// UnLogin success event
        /// </summary>
        event EventHandler<ServiceEventArgs<bool>> UnLoginCompleted;
    }
}
