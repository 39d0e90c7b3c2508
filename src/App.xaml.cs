using System.Windows;

namespace BraroVel {
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application {
        private void Application_Startup(object sender, StartupEventArgs e) {
            // 服务地址必须在 APIConstant 加载之前读入：它的接口地址在加载时拼好
            Constant.ServerURL = SettingIO.read("ServerURL") ?? Constant.ServerURL;
            APIConstant.SinaUrl = SettingIO.read("SinaUrl") ?? APIConstant.SinaUrl;
            APIConstant.IpRoot = APIConstant.BaseURL;

            MainWindow = new MainWindow();
            MainWindow.Show();
        }
    }
}
