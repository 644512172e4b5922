using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DalmeVel.UI.Views.UserControls
{
    /// <summary>
    /// LoadingWaitingControl.xaml 的交互逻辑：等待动画。
    /// </summary>
    public partial class LoadingWaitingControl : UserControl
    {
        public LoadingWaitingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 开始转动
        /// </summary>
        public void Start()
        {
            rotate.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever });
        }

        /// <summary>
        /// 停止转动
        /// </summary>
        public void Stop()
        {
            rotate.BeginAnimation(RotateTransform.AngleProperty, null);
        }
    }
}
