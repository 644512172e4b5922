using System;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Controls;

namespace DalmeVel.UI.Views
{
    ///<summary>
    /// ResultMsgWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ResultMsgWindow : Window
    {
        internal ResultMsgWindow()
        {
            InitializeComponent();
        }

        internal ResultMsgWindow(string msg)
        {
            InitializeComponent();
            txtTip.Text = msg;

        }

        /// <summary>
        /// Shared by every instance. It is a Windows Forms timer, so its Tick runs on the UI thread
        /// and can close the window directly.
        /// </summary>
        private static System.Windows.Forms.Timer myTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Starts the 1.5 s auto-close only once the window is shown, so the message stays up the
        /// full interval.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            myTimer.Tick += new EventHandler(TimerEventProcessor);

            // 设置间隔为 1.5 秒。  
            myTimer.Interval = 1500;
            myTimer.Start();
        }

        private void TimerEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            // Stopped so the next window's Start counts its 1.5 s from the beginning, and the
            // handler removed so the timer neither holds this window nor closes it again.
            myTimer.Stop();
            myTimer.Tick -= new EventHandler(TimerEventProcessor);
            this.Close();
        }
    }
}
