using System.Windows;

namespace QMixWPF
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        // 起動時に保存した設定を読み込むかどうか
        public static bool m_ReadSetting = true;
    }
}
