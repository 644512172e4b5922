using System;
using System.Windows;

namespace JalnoVik
{
    /// <summary>
    /// 升级前关闭时的确认窗口：选择立即升级或退出。
    /// </summary>
    public partial class CloseWindow : Window
    {
        /// <summary>
        /// 选择的是否为立即升级。
        /// </summary>
        public bool IsUpgrade { get; private set; }

        /// <summary>
        /// 选择完成。
        /// </summary>
        public event EventHandler CloseComplete;

        public CloseWindow()
        {
            InitializeComponent();
        }

        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            IsUpgrade = true;
            CloseComplete?.Invoke(this, EventArgs.Empty);
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            IsUpgrade = false;
            CloseComplete?.Invoke(this, EventArgs.Empty);
        }
    }
}
