/*
 * Shows a message that closes itself. Loading starts a 1500 ms Windows Forms timer, and its first
 * tick stops the timer, unsubscribes the handler and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Forms;

namespace DalmeVel.UI.Views.MessageWindow
{
    /// <summary>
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
            this.txtTip.Text = msg;
        }

        /// <summary>
        /// Static, so every instance of this window shares one timer.
        /// </summary>
        private static Timer myTimer = new Timer();
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            myTimer.Tick += new EventHandler(TimerEventProcessor);
            myTimer.Interval = 1500;
            myTimer.Start();
        }

        private void TimerEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            myTimer.Stop();
            // A new delegate for the same instance method compares equal, so this removes the
            // handler that was added on load.
            myTimer.Tick -= new EventHandler(TimerEventProcessor);
            this.Close();
        }
    }
}
