/*
 * Version dialog whose OK button closes it by setting DialogResult true, the value ShowDialog then
 * returns.
 */
using System.Windows;

namespace QMixWPF
{
    /// <summary>
    /// VersionInfo.xaml の相互作用ロジック
    /// </summary>
    public partial class VersionInfo : Window
    {
        public VersionInfo()
        {
            InitializeComponent();
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
