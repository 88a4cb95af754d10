/*
 * Code-behind for the settings dialog: OK closes it with DialogResult true and Cancel with false,
 * which is the value ShowDialog returns to the caller.
 */
using System.Windows;

namespace QMixWPF
{
    /// <summary>
    /// SettingDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingDlg : Window
    {
        public SettingDlg()
        {
            InitializeComponent();
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
