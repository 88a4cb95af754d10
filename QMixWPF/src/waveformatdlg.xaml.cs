/*
 * Shows the wave format of six channels in a table. The constructor turns the first six
 * WaveFormatItem entries into four WaveFormatSet rows, one per format property, and adds them to
 * FormatList. The OK handler only sets DialogResult, so no values flow back to the caller.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace QMixWPF
{
    /// <summary>
    /// waveformatdlg.xaml の相互作用ロジック
    /// </summary>
    public partial class WaveFormatDlg : Window
    {
        /// <summary>
        /// items must hold at least six entries, with items[0] to items[5] filling columns CH1 to
        /// CH6. A shorter list throws at its first missing index, before any row is added.
        /// </summary>
        public WaveFormatDlg(List<WaveFormatItem> items)
        {
            InitializeComponent();

            // Each row pairs a label with one property read across all six items, giving rows for
            // channels, sample rate, bits and block alignment, in that order.
            WaveFormatSet set = new WaveFormatSet();
            set.ItemName = "チャンネル数";
            set.ItemCH1 = items[0].channels.ToString();
            set.ItemCH2 = items[1].channels.ToString();
            set.ItemCH3 = items[2].channels.ToString();
            set.ItemCH4 = items[3].channels.ToString();
            set.ItemCH5 = items[4].channels.ToString();
            set.ItemCH6 = items[5].channels.ToString();
            FormatList.Items.Add(set);

            set = new WaveFormatSet();
            set.ItemName = "サンプリングレート";
            set.ItemCH1 = items[0].sample.ToString();
            set.ItemCH2 = items[1].sample.ToString();
            set.ItemCH3 = items[2].sample.ToString();
            set.ItemCH4 = items[3].sample.ToString();
            set.ItemCH5 = items[4].sample.ToString();
            set.ItemCH6 = items[5].sample.ToString();
            FormatList.Items.Add(set);

            set = new WaveFormatSet();
            set.ItemName = "ビット数";
            set.ItemCH1 = items[0].bit.ToString();
            set.ItemCH2 = items[1].bit.ToString();
            set.ItemCH3 = items[2].bit.ToString();
            set.ItemCH4 = items[3].bit.ToString();
            set.ItemCH5 = items[4].bit.ToString();
            set.ItemCH6 = items[5].bit.ToString();
            FormatList.Items.Add(set);

            set = new WaveFormatSet();
            set.ItemName = "ブロックアライメント";
            set.ItemCH1 = items[0].align.ToString();
            set.ItemCH2 = items[1].align.ToString();
            set.ItemCH3 = items[2].align.ToString();
            set.ItemCH4 = items[3].align.ToString();
            set.ItemCH5 = items[4].align.ToString();
            set.ItemCH6 = items[5].align.ToString();
            FormatList.Items.Add(set);

        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes that
            // call return true.
            DialogResult = true;
        }
    }
    //
    // フォーマット一覧表示用
    //
    public class WaveFormatSet
    {
        /// <summary>
        /// Every column holds a preformatted string, so the list shows values exactly as ToString
        /// produced them.
        /// </summary>
        public string ItemName { get; set; }
        public string ItemCH1 { get; set; }
        public string ItemCH2 { get; set; }
        public string ItemCH3 { get; set; }
        public string ItemCH4 { get; set; }
        public string ItemCH5 { get; set; }
        public string ItemCH6 { get; set; }
    }
}
