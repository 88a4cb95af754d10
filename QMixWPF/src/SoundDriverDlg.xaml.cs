/*
 * Runs a modal dialog that assigns an audio device to Master, Group1 and Group2 from three combo
 * boxes, each backed by a matching AudioDeviceInfo list. The caller fills the lists before the
 * selection handlers run, because every handler indexes its list by the combo's SelectedIndex.
 * Choosing an ASIO device in one combo resets the other two combos to item 0 and disables them.
 * Choosing WASAPI enables that row's exclusive check box, and at most one of those boxes stays
 * checked. OK checks that no ASIO index is chosen twice before closing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QMixWPF
{
    /// <summary>
    /// SoundDriverDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class SoundDriverDlg : Window
    {
        /// <summary>
        /// Item n of each list describes item n of the matching combo box, so the lists must keep
        /// the combos' order and length.
        /// </summary>
        public List<AudioDeviceInfo> infoMaster = new();
        public List<AudioDeviceInfo> infoGroup1 = new();
        public List<AudioDeviceInfo> infoGroup2 = new();

        public SoundDriverDlg()
        {
            InitializeComponent();
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // ASIO 同一インデックスを重複選択できない
            int iMaster = SoundDriverDlg_Master.SelectedIndex;
            int iGroup1 = SoundDriverDlg_Group1.SelectedIndex;
            int iGroup2 = SoundDriverDlg_Group2.SelectedIndex;

            // Each list is indexed by its combo's SelectedIndex, so every combo needs a selection
            // before OK is pressed.
            AudioDeviceInfo m = infoMaster[iMaster];
            AudioDeviceInfo g1 = infoGroup1[iGroup1];
            AudioDeviceInfo g2 = infoGroup2[iGroup2];

            // ASIO ドライバを Master と Group で重複選択したらエラー（index が同じ）
            if (m.Type == "ASIO")
            {
                // Indices are compared across the three lists, not device identities. For example,
                // an ASIO master at index 2 and Group1 at index 2 are rejected.
                if (iMaster == iGroup1 || iMaster == iGroup2)
                {
                    SoundDriverDlg_Message.Foreground = Brushes.Red;
                    SoundDriverDlg_Message.Text = "同じASIOドライバを重複して選択できません";
                    return;
                }
            }
            else if (g1.Type == "ASIO")
            {
                if (iGroup1 == iGroup2)
                {
                    SoundDriverDlg_Message.Foreground = Brushes.Red;
                    SoundDriverDlg_Message.Text = "同じASIOドライバを重複して選択できません";
                    return;
                }
            }

            // Clears any earlier error so the message does not carry over to the next time the
            // dialog is shown.
            SoundDriverDlg_Message.Text = "";
            SoundDriverDlg_Message.Foreground = Brushes.Black;
            // Setting DialogResult on a window opened with ShowDialog closes it and returns true
            // to the caller.
            DialogResult = true;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            SoundDriverDlg_Message.Text = "";
            SoundDriverDlg_Message.Foreground = Brushes.Black;
            // Closes the dialog and returns false, after clearing the message the same way OK
            // does.
            DialogResult = false;
        }

        /// <summary>
        /// WASAPI 排他チェック（Master/Group1/Group2）
        /// </summary>
        private void OnClicked(object sender, RoutedEventArgs e)
        {
            // The sender's Name picks the branch, so these strings must match the check box names
            // in the XAML.
            CheckBox checkBox = (CheckBox)sender;
            if (checkBox.Name == "SoundDriverDlg_Master_ex")
            {
                // Treats IsChecked as non-null, so the box is used as two-state. Unchecking a box
                // leaves the other two as they are.
                if (SoundDriverDlg_Master_ex.IsChecked!.Value)
                {
                    SoundDriverDlg_Group1_ex.IsChecked = false;
                    SoundDriverDlg_Group2_ex.IsChecked = false;
                }
            }
            else if (checkBox.Name == "SoundDriverDlg_Group1_ex")
            {
                if (SoundDriverDlg_Group1_ex.IsChecked!.Value)
                {
                    SoundDriverDlg_Master_ex.IsChecked = false;
                    SoundDriverDlg_Group2_ex.IsChecked = false;
                }
            }
            else if (checkBox.Name == "SoundDriverDlg_Group2_ex")
            {
                if (SoundDriverDlg_Group2_ex.IsChecked!.Value)
                {
                    SoundDriverDlg_Master_ex.IsChecked = false;
                    SoundDriverDlg_Group1_ex.IsChecked = false;
                }
            }
        }

        private void OnSelchangedMaster(object sender, SelectionChangedEventArgs e)
        {
            int sel = SoundDriverDlg_Master.SelectedIndex;
            var info = infoMaster[sel];

            // The type is compared as an exact, case-sensitive string.
            if (info.Type == "ASIO")
            {
                // ASIO on the master locks both groups and resets them to item 0, so a later OK
                // compares the master index against 0.
                // Setting SelectedIndex raises OnSelchangedGroup1/2, which can re-enable or
                // disable controls, so the groups are locked after it; if item 0 of a group list
                // is itself ASIO, that handler will lock Master in turn.
                SoundDriverDlg_Group1.SelectedIndex = 0;
                SoundDriverDlg_Group2.SelectedIndex = 0;
                SoundDriverDlg_Group1.IsEnabled = false;
                SoundDriverDlg_Group2.IsEnabled = false;
            }
            else
            {
                SoundDriverDlg_Group1.IsEnabled = true;
                SoundDriverDlg_Group2.IsEnabled = true;
            }

            // Any type other than WASAPI disables the exclusive box and also unchecks it, so the
            // exclusive flag is never left set for a non-WASAPI device.
            if (info.Type == "WASAPI")
                SoundDriverDlg_Master_ex.IsEnabled = true;
            else
            {
                SoundDriverDlg_Master_ex.IsEnabled = false;
                SoundDriverDlg_Master_ex.IsChecked = false;
            }
        }

        private void OnSelchangedGroup1(object sender, SelectionChangedEventArgs e)
        {
            int sel = SoundDriverDlg_Group1.SelectedIndex;
            var info = infoGroup1[sel];

            // Does the same as the master handler, but from Group1's side.
            if (info.Type == "ASIO")
            {
                // Changing Master raises OnSelchangedMaster, which can re-enable both groups, so
                // Group2 is disabled only after this call.
                SoundDriverDlg_Master.SelectedIndex = 0;
                SoundDriverDlg_Group2.SelectedIndex = 0;
                SoundDriverDlg_Master.IsEnabled = false;
                SoundDriverDlg_Group2.IsEnabled = false;
            }
            else
            {
                SoundDriverDlg_Master.IsEnabled = true;
                SoundDriverDlg_Group2.IsEnabled = true;
            }

            if (info.Type == "WASAPI")
                SoundDriverDlg_Group1_ex.IsEnabled = true;
            else
            {
                SoundDriverDlg_Group1_ex.IsEnabled = false;
                SoundDriverDlg_Group1_ex.IsChecked = false;
            }
        }

        private void OnSelchangedGroup2(object sender, SelectionChangedEventArgs e)
        {
            int sel = SoundDriverDlg_Group2.SelectedIndex;
            var info = infoGroup2[sel];

            // Does the same as the master handler, but from Group2's side. SelectionChanged fires
            // only when an index actually changes, so resetting a combo that is already at 0 does
            // not raise its handler.
            if (info.Type == "ASIO")
            {
                SoundDriverDlg_Master.SelectedIndex = 0;
                SoundDriverDlg_Group1.SelectedIndex = 0;
                SoundDriverDlg_Master.IsEnabled = false;
                SoundDriverDlg_Group1.IsEnabled = false;
            }
            else
            {
                SoundDriverDlg_Master.IsEnabled = true;
                SoundDriverDlg_Group1.IsEnabled = true;
            }

            // This keeps Group2's exclusive box tied to its own device type, separately from the
            // other two rows.
            if (info.Type == "WASAPI")
                SoundDriverDlg_Group2_ex.IsEnabled = true;
            else
            {
                SoundDriverDlg_Group2_ex.IsEnabled = false;
                SoundDriverDlg_Group2_ex.IsChecked = false;
            }
        }
    }
}
