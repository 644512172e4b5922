/*
 * Installer that installation tools pick up through RunInstaller(true); it builds its installers
 * in the designer part.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace MelreMex
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        /// <summary>
        /// 安装向导初始化函数
        /// </summary>
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
