using System.Windows;
using GallaTix.Manager;

namespace GallaTix
{
    /// <summary>
    /// 后台升级程序的隐藏窗口：启动时检查版本并升级。
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            new UpdateProgramManager().UpdateProgram();
        }
    }
}
