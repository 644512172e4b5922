using System.Windows;

namespace DalmeVel.UI.Views.MessageWindow
{
    /// <summary>
    /// UserContractWindow.xaml 的交互逻辑：取消勾选隐私政策时的提示。
    /// </summary>
    public partial class UserContractWindow : Window
    {
        internal UserContractWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
