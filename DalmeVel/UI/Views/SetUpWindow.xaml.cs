/*
 * Backs a setup window whose code-behind only builds the interface defined in XAML and adds no
 * behavior of its own.
 */
using DalmeVel.Ui;
using DalmeVel.Services;
using DalmeVel.Utilities;
using System.Windows;
using System.Windows.Controls;
using DalmeVel.Models;
using DalmeVel.UI.Views;

namespace DalmeVel.UI.Views
{
    /// <summary>
    /// SetUpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SetUpWindow : Window
    {
        internal SetUpWindow()
        {
            InitializeComponent();
        }
    }
}
