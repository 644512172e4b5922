/*
 * Shows a warning with heading and body text supplied by the caller; its button closes it, and
 * dragging the canvas moves it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace DalmeVel.UI.Views.MessageWindow
{
    /// <summary>
    /// WarningMsgWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WarningMsgWindow : Window
    {
        internal WarningMsgWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Expects at least two strings: the first fills txtTopMsg and the second fills txtContent.
        /// Further entries are ignored, and a shorter list throws.
        /// </summary>
        internal WarningMsgWindow(List<string> msg)
        {
            InitializeComponent();
            this.txtTopMsg.Text = msg[0];
            this.txtContent.Text = msg[1];
            Icon = new BitmapImage(new Uri("pack://application:,,,/sap_ico.ico", UriKind.Absolute));
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
