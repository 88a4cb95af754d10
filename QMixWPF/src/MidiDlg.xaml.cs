/*
 * Backs a MIDI device selection dialog and a cue ordering helper. CreateViewList copies each
 * device's name and selection flag into rows bound to the list, and the paired option handlers
 * keep the two boxes of each pair opposite. The buttons record connect or close in m_IsConnect and
 * set DialogResult, which ends the modal dialog. QListView.Sorting merges the records of channels
 * 1-8 into one list ordered by cue number and writes each record's rank into m_Seq.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

using System.Windows.Controls;
using ListView = System.Windows.Controls.ListView;


namespace QMixWPF
{
    /// <summary>
    /// One row of the device list, filled from a MidiDeviceInfo by CreateViewList.
    /// </summary>
    public class MidiListItem
    {
        public bool IsSelected { get; set; }
        public string Name { get; set;}
    }
    /// <summary>
    /// MidiDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class MidiDlg : Window
    {
        /// <summary>
        /// Bound as the list's ItemsSource. CreateViewList only appends to it, so each call adds
        /// another row per device.
        /// </summary>
        ObservableCollection<MidiListItem> items = new ObservableCollection<MidiListItem>();
        /// <summary>
        /// The caller reads this after the dialog closes. It is true only after the connect button
        /// and false after the close button; Cancel leaves it unchanged.
        /// </summary>
        public bool m_IsConnect=false;
        public MidiDlg()
        {
            InitializeComponent();
        }
        public void CreateViewList(Midi midi)
        {
            for (int i = 0; i < midi.MidiDeviceList.Count; i++)
            {
                MidiListItem item = new MidiListItem();
                MidiDeviceInfo oldItem = midi.MidiDeviceList[i];
                item.Name = oldItem.Name;
                item.IsSelected = oldItem.IsSelected;
                items.Add(item);
            }
            MidiDlg_DriverList.ItemsSource = items;
        }
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, and the value becomes
            // that call's return value.
            this.DialogResult = false;
        }
        private void OnConnectOK(object sender, RoutedEventArgs e)
        {
            m_IsConnect = true;
            this.DialogResult = true;
        }
        private void OnCloseOK(object sender, RoutedEventArgs e)
        {
            m_IsConnect = false;
            this.DialogResult = true;
        }
        private void OnClickFAtoQ(object sender, RoutedEventArgs e)
        {
            // Each option pair stays exclusive: clicking one box sets its partner to the negation
            // of the clicked box's state, so checking this box clears MidiDlg_FAtoRun. A null
            // IsChecked negates to null.
            MidiDlg_FAtoRun.IsChecked = !MidiDlg_FAtoQ.IsChecked;
        }

        private void OnClickFAtoRun(object sender, RoutedEventArgs e)
        {
            MidiDlg_FAtoQ.IsChecked = !MidiDlg_FAtoRun.IsChecked;
        }

        private void OnClickFCtoStopAll(object sender, RoutedEventArgs e)
        {
            MidiDlg_FCtoStopAuto.IsChecked = !MidiDlg_FCtoStopAll.IsChecked;
        }

        private void OnClickFCtoStopAuto(object sender, RoutedEventArgs e)
        {
            MidiDlg_FCtoStopAll.IsChecked = !MidiDlg_FCtoStopAuto.IsChecked;
        }

        private void OnClickNttoQ(object sender, RoutedEventArgs e)
        {
            MidiDlg_NttoRun.IsChecked = !MidiDlg_NttoQ.IsChecked;
        }

        private void OnClickNttoRun(object sender, RoutedEventArgs e)
        {
            MidiDlg_NttoQ.IsChecked = !MidiDlg_NttoRun.IsChecked;
        }

        private void OnClickCCtoStopAll(object sender, RoutedEventArgs e)
        {
            MidiDlg_CCtoStopAuto.IsChecked = !MidiDlg_CCtoStopAll.IsChecked;
        }

        private void OnClickCCtoStopAuto(object sender, RoutedEventArgs e)
        {
            MidiDlg_CCtoStopAll.IsChecked = !MidiDlg_CCtoStopAuto.IsChecked;

        }
    }

    //---------
    class QListView
    {
        /// <summary>
        /// Holds the item being placed, and is reassigned for every record.
        /// </summary>
        private QListItem item0;

        /// <summary>
        /// Insertion sort: each item goes before the first listed item whose cue number is greater,
        /// or is equal with a higher channel; otherwise it goes at the end. Channels are visited in
        /// ascending order, so equal cue numbers end up ordered by channel and then by record
        /// index.
        /// </summary>
        public List<QListItem> Sorting(Source source)
        {
            // シートをqの順番に整列する
            for (int ch = 1; ch <= 8; ch++)
            {
                for (int i = 0; i < source.GetQSize(ch); i++)
                {
                    var rec = source.GetQRecord(ch, i);
                    item0 = new QListItem();
                    item0.ch = ch;
                    item0.qno = i;

                    double current_q = rec.m_QNo;
                    bool is_insert = false;
                    for (int j = 0; j < m_QList.Count; j++)
                    {
                        QListItem item1 = m_QList[j];
                        int q_index1 = item1.qno;
                        int ch1 = item1.ch;
                        double q1 = source.GetQRecord(ch1, q_index1).m_QNo;
                        if (q1 > current_q
                        || q1 == current_q && ch1 > ch)
                        {
                            // Duplicates the last element to grow the list by one, then shifts the
                            // items from j upward by one slot. For example, with cue numbers 3 and
                            // 5 and a new 1 at j 0: after Add the list is 3,5,5; k=1 copies 3 into
                            // slot 1, giving 3,3,5; slot 0 then gets the new item, giving 1,3,5.
                            m_QList.Add(m_QList[m_QList.Count - 1]);          // 適当に加える
                                                                              // 挿入位置の後ろを書き換える
                            for (int k = m_QList.Count - 2; k > j; k--)
                            {
                                m_QList[k] = m_QList[k - 1];
                            }
                            m_QList[j] = item0;
                            is_insert = true;
                            break;
                        }
                    }
                    // No greater cue number was found, so the item goes at the end.
                    if (!is_insert)
                    {
                        m_QList.Add(item0);
                    }
                }
            }
            //--- Set Squence ---
            for (int i = 0; i < m_QList.Count; i++)
            {
                // Each record's m_Seq becomes its 0-based position in the merged order.
                int ch = m_QList[i].ch;
                int index = m_QList[i].qno;
                source.GetQRecord(ch, index).m_Seq = i;
            }
            return m_QList;
        }

        /// <summary>
        /// Kept between calls and never cleared in Sorting, so a second call adds every record
        /// again. The returned list is this same object.
        /// </summary>
        private List<QListItem> m_QList = new List<QListItem>();
    }
}
