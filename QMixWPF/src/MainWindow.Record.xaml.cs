/*
 * Handles the main window's sound-device choice, playback progress display and cue-sheet editing
 * for channels 1 to 6, plus a channel 0 that has no slider. Device selection fills three dialog
 * combo boxes from the Wave, WASAPI and ASIO lists in that fixed order. It maps the chosen indices
 * back by walking the lists the same way. Each playing channel gets a 100 ms DispatcherTimer in
 * m_ProgressTimer, whose tick refreshes the slider and time labels unless m_ChStatus marks a drag,
 * and moves a finished BGM wave on to the next file. Cue-sheet edits go through source, then
 * rebuild the list view, reopen waves and stand faders by, and set m_IsQSheetDirty so OnClose
 * offers to save.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace QMixWPF
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        // サウンドデバイスの設定 ///////////////////

        private void OnSoundDriver(object sender, RoutedEventArgs e)
        {
            // Refreshes sound's device lists before they fill the dialog; the same lists are
            // walked again after the dialog closes, so their order must not change in between.
            sound.CheckDeviceList();

            // Each combo box gets its entries in the same order as its info list, so a combo index
            // also indexes infoMaster, infoGroup1 or infoGroup2.
            SoundDriverDlg dlg = new SoundDriverDlg();
            // n is the combo index of the entry being added: 0 is the none entry, then devices
            // follow in Wave, WASAPI, ASIO order. With two Wave devices and one WASAPI device, the
            // WASAPI device sits at index 3 and the first ASIO device at 4.
            int n = 0;

            dlg.SoundDriverDlg_Master.Items.Add("なし");
            dlg.SoundDriverDlg_Group1.Items.Add("なし");
            dlg.SoundDriverDlg_Group2.Items.Add("なし");

            // One shared placeholder with Type Non stands for no device in all three info lists,
            // keeping them aligned with the combo entries at index 0.
            AudioDeviceInfo tmp = new AudioDeviceInfo();
            tmp.Type = "Non";
            tmp.Name = "なし";
            dlg.infoMaster.Add(tmp);
            dlg.infoGroup1.Add(tmp);
            dlg.infoGroup2.Add(tmp);

            // Index 0 stays selected for a combo when no device in the lists has the matching
            // IsSelected flag set.
            dlg.SoundDriverDlg_Master.SelectedIndex = n;
            dlg.SoundDriverDlg_Group1.SelectedIndex = n;
            dlg.SoundDriverDlg_Group2.SelectedIndex = n;

            for (int i = 0; i < sound.WaveDeviceList.Count; i++)
            {
                n++;
                AudioDeviceInfo info = sound.WaveDeviceList[i];

                dlg.SoundDriverDlg_Master.Items.Add(info.Type + " : " + info.Name);
                dlg.SoundDriverDlg_Group1.Items.Add(info.Type + " : " + info.Name);
                dlg.SoundDriverDlg_Group2.Items.Add(info.Type + " : " + info.Name);

                dlg.infoMaster.Add(info);
                dlg.infoGroup1.Add(info);
                dlg.infoGroup2.Add(info);

                // IsSelected holds one flag per combo: 0 Master, 1 Group1, 2 Group2. If several
                // devices carry the flag for one combo, the last one in list order wins.
                if (info.IsSelected[0]) dlg.SoundDriverDlg_Master.SelectedIndex = n;
                if (info.IsSelected[1]) dlg.SoundDriverDlg_Group1.SelectedIndex = n;
                if (info.IsSelected[2]) dlg.SoundDriverDlg_Group2.SelectedIndex = n;
            }
            for (int i = 0; i < sound.WASAPIDeviceList.Count; i++)
            {
                n++;
                AudioDeviceInfo info = sound.WASAPIDeviceList[i];

                dlg.SoundDriverDlg_Master.Items.Add(info.Type + " : " + info.Name);
                dlg.SoundDriverDlg_Group1.Items.Add(info.Type + " : " + info.Name);
                dlg.SoundDriverDlg_Group2.Items.Add(info.Type + " : " + info.Name);

                dlg.infoMaster.Add(info);
                dlg.infoGroup1.Add(info);
                dlg.infoGroup2.Add(info);

                if (info.IsSelected[0]) dlg.SoundDriverDlg_Master.SelectedIndex = n;
                if (info.IsSelected[1]) dlg.SoundDriverDlg_Group1.SelectedIndex = n;
                if (info.IsSelected[2]) dlg.SoundDriverDlg_Group2.SelectedIndex = n;

                // Exclusive checkboxes are set only from WASAPI devices, and a device with its
                // exclusive flag set ticks the checkbox even when it is not the selected one.
                if (info.IsWASAPIExclusive[0]) dlg.SoundDriverDlg_Master_ex.IsChecked = true;
                if (info.IsWASAPIExclusive[1]) dlg.SoundDriverDlg_Group1_ex.IsChecked = true;
                if (info.IsWASAPIExclusive[2]) dlg.SoundDriverDlg_Group2_ex.IsChecked = true;
            }
            for (int i = 0; i < sound.ASIODeviceList.Count; i++)
            {
                n++;
                AudioDeviceInfo info = sound.ASIODeviceList[i];

                dlg.SoundDriverDlg_Master.Items.Add(info.Type + " : " + info.Name);
                dlg.SoundDriverDlg_Group1.Items.Add(info.Type + " : " + info.Name);
                dlg.SoundDriverDlg_Group2.Items.Add(info.Type + " : " + info.Name);

                dlg.infoMaster.Add(info);
                dlg.infoGroup1.Add(info);
                dlg.infoGroup2.Add(info);

                if (info.IsSelected[0]) dlg.SoundDriverDlg_Master.SelectedIndex = n;
                if (info.IsSelected[1]) dlg.SoundDriverDlg_Group1.SelectedIndex = n;
                if (info.IsSelected[2]) dlg.SoundDriverDlg_Group2.SelectedIndex = n;
            }

            // On OK the flags are rebuilt from the combo indices; on cancel no flag changes and
            // the driver is not switched.
            if (dlg.ShowDialog() == true)
            {
                // n restarts at 0 and the lists are walked in the same order as when filling, so
                // each n again matches that device's combo index.
                n = 0;
                Mouse.OverrideCursor = Cursors.Wait;

                for (int i = 0; i < sound.WaveDeviceList.Count; i++)
                {
                    n++;
                    AudioDeviceInfo info = sound.WaveDeviceList[i];
                    for (int ch = 0; ch <= 2; ch++)
                    {
                        // Every device's flags for all three combos are cleared first, so a combo
                        // left on the none entry ends with no device selected.
                        info.IsSelected[ch] = false;
                        info.IsWASAPIExclusive[ch] = false;
                    }

                    if (dlg.SoundDriverDlg_Master.SelectedIndex == n) info.IsSelected[0] = true;
                    if (dlg.SoundDriverDlg_Group1.SelectedIndex == n) info.IsSelected[1] = true;
                    if (dlg.SoundDriverDlg_Group2.SelectedIndex == n) info.IsSelected[2] = true;
                }
                for (int i = 0; i < sound.WASAPIDeviceList.Count; i++)
                {
                    n++;
                    AudioDeviceInfo info = sound.WASAPIDeviceList[i];
                    for (int ch = 0; ch <= 2; ch++)
                    {
                        info.IsSelected[ch] = false;
                        info.IsWASAPIExclusive[ch] = false;
                    }

                    // Only the WASAPI pass copies the exclusive checkbox, so Wave and ASIO devices
                    // always end with their exclusive flags false.
                    if (dlg.SoundDriverDlg_Master.SelectedIndex == n)
                    {
                        info.IsSelected[0] = true;
                        info.IsWASAPIExclusive[0] = (bool)dlg.SoundDriverDlg_Master_ex.IsChecked;
                    }
                    if (dlg.SoundDriverDlg_Group1.SelectedIndex == n)
                    {
                        info.IsSelected[1] = true;
                        info.IsWASAPIExclusive[1] = (bool)dlg.SoundDriverDlg_Group1_ex.IsChecked;
                    }
                    if (dlg.SoundDriverDlg_Group2.SelectedIndex == n)
                    {
                        info.IsSelected[2] = true;
                        info.IsWASAPIExclusive[2] = (bool)dlg.SoundDriverDlg_Group2_ex.IsChecked;
                    }
                }
                for (int i = 0; i < sound.ASIODeviceList.Count; i++)
                {
                    n++;
                    AudioDeviceInfo info = sound.ASIODeviceList[i];
                    for (int ch = 0; ch <= 2; ch++)
                    {
                        info.IsSelected[ch] = false;
                        info.IsWASAPIExclusive[ch] = false;
                    }

                    if (dlg.SoundDriverDlg_Master.SelectedIndex == n) info.IsSelected[0] = true;
                    if (dlg.SoundDriverDlg_Group1.SelectedIndex == n) info.IsSelected[1] = true;
                    if (dlg.SoundDriverDlg_Group2.SelectedIndex == n) info.IsSelected[2] = true;
                }
                // Stop everything before switching devices so no channel keeps playing on the old
                // output.
                AllStop();

                // sound applies the new flags, then the resulting sound.soundDevice is handed to
                // source.
                sound.SelectSoundDriver();

                source.SetSoundDrivers(sound.soundDevice);
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        // プログレスバー ///////////////////
        private void BeginProgressSlider(int ch)
        {
            // Maximum is set before the position so the slider does not coerce the new Value into
            // the old range; the 100 ms timer then keeps it updated.
            SetProgressRange(ch);
            SetProgressPos(ch);
            ProgressTimerStart(ch);
        }
        private void SetProgressRange(int ch)
        {
            // Maximum is the channel's wave data size, so slider values are in the same units as
            // the position from GetPlayPos and the one passed to SetPlayPos. Channel numbers
            // outside 1 to 6, including 0, leave every slider untouched.
            long len = sound.GetWaveDataSize(ch);
            switch (ch)
            {
                case 1: CH1_Slider.Maximum = len; break;
                case 2: CH2_Slider.Maximum = len; break;
                case 3: CH3_Slider.Maximum = len; break;
                case 4: CH4_Slider.Maximum = len; break;
                case 5: CH5_Slider.Maximum = len; break;
                case 6: CH6_Slider.Maximum = len; break;
            }
        }
        private void SetProgressPos(int ch)
        {
            int hour = 0, min = 0, sec = 0;
            int r_hour = 0, r_min = 0, r_sec = 0;

            // pos is the raw play position for the slider; the ref arguments return the elapsed
            // time and, with r_ prefixes, the remaining time.
            long pos = sound.GetPlayPos(ch, ref hour, ref min, ref sec, 
                                        ref r_hour, ref r_min, ref r_sec);
            string strTime;
            string strRemain;

            // The call fills minutes, seconds and milliseconds into hour, min and sec. Dividing the
            // milliseconds by 100 leaves tenths, so 1 min 5.42 s shows as "1:05.4".
            sec /= 100;
            r_sec /= 100;

            // Elapsed and remaining texts share one format, and remaining gets a leading minus: 0,
            // 30, 0 after the division shows as "-0:30.0".
            strTime = hour.ToString() + ":" + 
                      min.ToString("D2") + "." + sec.ToString("D1");
            strRemain = "-" + r_hour.ToString() + ":" + 
                              r_min.ToString("D2") + "." + r_sec.ToString("D1");

            // Writing the position clears the drag flag, so any call here, including one from
            // BeginProgressSlider, lets later ticks update the slider again.
            m_ChStatus[ch].IsProgressDragging = false;

            switch (ch)
            {
                case 1:
                    CH1_Time.Text = strTime;
                    CH1_RemainTime.Text = strRemain;
                    CH1_Slider.Value = pos;
                    break;
                case 2:
                    CH2_Time.Text = strTime;
                    CH2_RemainTime.Text = strRemain;
                    CH2_Slider.Value = pos;
                    break;
                case 3:
                    CH3_Time.Text = strTime;
                    CH3_RemainTime.Text = strRemain;
                    CH3_Slider.Value = pos;
                    break;
                case 4:
                    CH4_Time.Text = strTime;
                    CH4_RemainTime.Text = strRemain;
                    CH4_Slider.Value = pos;
                    break;
                case 5:
                    CH5_Time.Text = strTime;
                    CH5_RemainTime.Text = strRemain;
                    CH5_Slider.Value = pos;
                    break;
                case 6:
                    CH6_Time.Text = strTime;
                    CH6_RemainTime.Text = strRemain;
                    CH6_Slider.Value = pos;
                    break;
            }
        }
        private void ProgressTimerStart(int ch)
        {
            // Each call makes a new timer; all timers share ProgressTimerTick, which finds the
            // channel by looking the sender up in m_ProgressTimer.
            DispatcherTimer timer = new DispatcherTimer();

            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += new System.EventHandler(ProgressTimerTick);

            timer.Start();

            // Storing the timer by channel is what lets ProgressTimerTick and ProgressTimerStop
            // find it.
            m_ProgressTimer[ch]= timer;
        }
        private void ProgressTimerTick(object sender, EventArgs e)
        {
            int ch =0;
            // Slots 0 to 6 are searched. A sender that is not found, or the timer in slot 0,
            // leaves ch at 0, which has no slider, so only the BGM end check below runs for it.
            for(int i=0; i<=6; i++) {
                if(((DispatcherTimer)sender).Equals(m_ProgressTimer[i])) {
                    ch = i;
                    break;
                }
            }

            if (ch > 0)
            {
                // Skipped while the user drags the thumb, so the tick does not pull the slider
                // away from under the pointer.
                if (!m_ChStatus[ch].IsProgressDragging) SetProgressPos(ch);
            }

            // 音声終了検知
            if (m_ChStatus[ch].IsBGM && sound.IsWaveFinished(ch))
            {
                // The finished file is stopped, closed and its temporary copy removed before the
                // next one is opened and played on the same channel.
                sound.Stop(ch);
                sound.Close(ch);
                source.DeleteBGMTmpFile(ch);
                DispMessageBGMPlayingFileName(null);

                // SetNextBGMListIndex advances the channel's BGM list and returns the new
                // position; for channel 0 the BGM list dialog is told to show that entry.
                int n = source.SetNextBGMListIndex(ch);
                if (ch == 0) m_BGMListDlg.SetNextPlay(source.GetBGMList(ch), n);

                BGMStandBy(ch); //　次のWaveFileのOpenと念のための音声レベル設定
                sound.Play(ch);
                // The playing-file message is shown only for channels above 0; for channel 0 it
                // stays cleared by the call above.
                if (ch > 0)
                {
                    string fname = source.GetCurrentBGMFile(ch);
                    DispMessageBGMPlayingFileName(fname);
                }
            }
        }
        private void DispMessageBGMPlayingFileName(string fname = null)
        {
            // null clears both the status bar text and m_PlayingBGMFileName; this is also what a
            // call with no argument does.
            if (fname == null)
            {
                StatusItem1.Content = null; m_PlayingBGMFileName = null;
                return;
            }
            // Only the part after the last backslash is shown, so "dir\song.wav" becomes
            // "song.wav"; a name with no backslash is used whole.
            int i = fname.LastIndexOf('\\');
            if(i >= 0) fname = fname.Substring(i+1);

            DispMessage("再生中 " + fname);
        }
        private void ProgressTimerStop(int ch)
        {
            // Channels above 6 have no timer slot. After stopping, the slot is set to null, so
            // later ticks cannot match it and a second stop does nothing.
            if(ch > 6) return;

            DispatcherTimer timer = m_ProgressTimer[ch];
            if(timer!=null) {
                timer.Stop();
                m_ProgressTimer[ch] = null;
            }        
        }
        private void SetPlayPos(int ch, uint pos)
        {
            sound.SetPlayPos(ch, pos);
        }
        private void OnStartThumbDrag(object sender, DragStartedEventArgs e)
        {
            int ch = 0;
            // The channel comes from the slider's Name, so the sliders must keep the names
            // CH1_Slider to CH6_Slider; any other slider gives 0 and is ignored.
            if (((Slider)sender).Name == "CH1_Slider") ch = 1;
            else if (((Slider)sender).Name == "CH2_Slider") ch = 2;
            else if (((Slider)sender).Name == "CH3_Slider") ch = 3;
            else if (((Slider)sender).Name == "CH4_Slider") ch = 4;
            else if (((Slider)sender).Name == "CH5_Slider") ch = 5;
            else if (((Slider)sender).Name == "CH6_Slider") ch = 6;

            // While this flag is set, ProgressTimerTick stops writing the slider, so the thumb
            // stays where the user drags it.
            if (ch > 0) m_ChStatus[ch].IsProgressDragging = true;
        }
        private void OnCompletedThumbDrag(object sender, DragCompletedEventArgs e)
        {
            int ch = 0;
            uint pos = 0;
            // The slider value is truncated to uint and used as the new play position; seeking
            // happens only when the drag ends, not while the thumb moves.
            if (((Slider)sender).Name == "CH1_Slider") { ch = 1; pos = (uint)CH1_Slider.Value; }
            else if (((Slider)sender).Name == "CH2_Slider") { ch = 2; pos = (uint)CH2_Slider.Value; }
            else if (((Slider)sender).Name == "CH3_Slider") { ch = 3; pos = (uint)CH3_Slider.Value; }
            else if (((Slider)sender).Name == "CH4_Slider") { ch = 4; pos = (uint)CH4_Slider.Value; }
            else if (((Slider)sender).Name == "CH5_Slider") { ch = 5; pos = (uint)CH5_Slider.Value; }
            else if (((Slider)sender).Name == "CH6_Slider") { ch = 6; pos = (uint)CH6_Slider.Value; }

            if (ch > 0)
            {
                SetPlayPos(ch, pos);
                // Clearing the flag after seeking lets the next tick show the new position.
                m_ChStatus[ch].IsProgressDragging = false;
            }
        }

        private void OnReNew(object sender, RoutedEventArgs e)
        {
            int ch=0;
            double qno = 0;
            string title = null;
            string filename = null;
            string desc = null;
            double preset=0, pan=0, fin=0, fout=0;

            // Fields are read from the row whose ReNew button was clicked. Empty numeric boxes
            // give 0; other text goes through double.Parse, which throws a FormatException if it
            // is not a number in the current culture.
            if (((Button)sender).Name == "CH1ReNew")
            {
                ch = 1;
                if (CH1QNo.Text != "") qno = double.Parse(CH1QNo.Text);
                title = CH1Title.Text;
                filename = CH1File.Text;
                desc = CH1Description.Text;
                if (CH1Preset.Text != "") preset = double.Parse(CH1Preset.Text);
                if (CH1Pan.Text != "") pan = double.Parse(CH1Pan.Text);
                if (CH1Fin.Text != "") fin = double.Parse(CH1Fin.Text);
                if (CH1Fout.Text != "") fout = double.Parse(CH1Fout.Text);
            }
            else if (((Button)sender).Name == "CH2ReNew")
            {
                ch = 2;
                if (CH2QNo.Text != "") qno = double.Parse(CH2QNo.Text);
                title = CH2Title.Text;
                filename = CH2File.Text;
                desc = CH2Description.Text;
                if (CH2Preset.Text != "") preset = double.Parse(CH2Preset.Text);
                if (CH2Pan.Text != "") pan = double.Parse(CH2Pan.Text);
                if (CH2Fin.Text != "") fin = double.Parse(CH2Fin.Text);
                if (CH2Fout.Text != "") fout = double.Parse(CH2Fout.Text);
            }
            else if (((Button)sender).Name == "CH3ReNew")
            {
                ch = 3;
                if (CH3QNo.Text != "") qno = double.Parse(CH3QNo.Text);
                title = CH3Title.Text;
                filename = CH3File.Text;
                desc = CH3Description.Text;
                if (CH3Preset.Text != "") preset = double.Parse(CH3Preset.Text);
                if (CH3Pan.Text != "") pan = double.Parse(CH3Pan.Text);
                if (CH3Fin.Text != "") fin = double.Parse(CH3Fin.Text);
                if (CH3Fout.Text != "") fout = double.Parse(CH3Fout.Text);
            }
            else if (((Button)sender).Name == "CH4ReNew")
            {
                ch = 4;
                if (CH4QNo.Text != "") qno = double.Parse(CH4QNo.Text);
                title = CH4Title.Text;
                filename = CH4File.Text;
                desc = CH4Description.Text;
                if (CH4Preset.Text != "") preset = double.Parse(CH4Preset.Text);
                if (CH4Pan.Text != "") pan = double.Parse(CH4Pan.Text);
                if (CH4Fin.Text != "") fin = double.Parse(CH4Fin.Text);
                if (CH4Fout.Text != "") fout = double.Parse(CH4Fout.Text);
            }
            else if (((Button)sender).Name == "CH5ReNew")
            {
                ch = 5;
                if (CH5QNo.Text != "") qno = double.Parse(CH5QNo.Text);
                title = CH5Title.Text;
                filename = CH5File.Text;
                desc = CH5Description.Text;
                if (CH5Preset.Text != "") preset = double.Parse(CH5Preset.Text);
                if (CH5Pan.Text != "") pan = double.Parse(CH5Pan.Text);
                if (CH5Fin.Text != "") fin = double.Parse(CH5Fin.Text);
                if (CH5Fout.Text != "") fout = double.Parse(CH5Fout.Text);
            }
            else if (((Button)sender).Name == "CH6ReNew")
            {
                ch = 6;
                if (CH6QNo.Text != "") qno = double.Parse(CH6QNo.Text);
                title = CH6Title.Text;
                filename = CH6File.Text;
                desc = CH6Description.Text;
                if (CH6Preset.Text != "") preset = double.Parse(CH6Preset.Text);
                if (CH6Pan.Text != "") pan = double.Parse(CH6Pan.Text);
                if (CH6Fin.Text != "") fin = double.Parse(CH6Fin.Text);
                if (CH6Fout.Text != "") fout = double.Parse(CH6Fout.Text);
            }

            if (ch > 0)
            {
                // The edit is saved to the channel's current record, m_QNo[ch]. A channel with no
                // records, or an index at or past its record count, is left unchanged.
                int index = source.m_QNo[ch];
                if (source.GetQSize(ch) <= 0 || index >= source.GetQSize(ch)) return;

                source.SaveData(ch, index, qno, preset, pan, title, filename,
                                desc, fin, fout);
                // After saving, the view is rebuilt and the channel's row redrawn, its wave
                // reopened and its fader stood by so playback uses the edited values;
                // m_IsQSheetDirty makes OnClose offer to save.
                CreateQSheetView();
                source.ResetQNo(ch, false);
                DispRecord(ch);
                WaveOpen(ch);        // OpenしてそのままStandBy	
                StandByFader(ch);
                m_IsQSheetDirty = true;
            }
        }

        // Ｑシート操作 ///////////////////////////////////////////
        private void OnWaveFolder(object sender, RoutedEventArgs e)
        {
            // The folder picker opens at the current wave folder.
            var dialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog("WAVフォルダーの選択");
            dialog.InitialDirectory = source.m_WaveFileFolder;
            dialog.IsFolderPicker = true;

            if (dialog.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                // All waves are closed before the folder changes; the records are then redrawn,
                // reopened from the new folder and the next cue searched again.
                AllWaveClose();

                source.m_WaveFileFolder = dialog.FileName;
                source.ChangeDir(dialog.FileName);
                DispWaveFolder();

                InitializeRecordDisp(true);
                AllWaveOpen();
                StandByAllFader();
                SearchNextQ();
                CreateQSheetView();

                m_IsQSheetDirty = true;
            }
        }

        private void OnSetReady(object sender, RoutedEventArgs e)
        {
            SetReady();
        }

        // QシートViewの右クリックメニュー
        private void OnAddNewRecord(object sender, RoutedEventArgs e)
        {
            // With an empty sheet the new record defaults to channel 1, Q 1.0. Otherwise it takes
            // the last row's channel and that row's Q number plus one, so 12.5 becomes 13.5. The
            // -1 tells AddNewRecord to copy nothing.
            int count = QSheetListView.Items.Count;
            int ch = 1;
            double qno = 1.0;

            if (count > 0)
            {
                QSheetViewItem view = (QSheetViewItem)QSheetListView.Items[count-1];
                ch = view.ch;
                qno = view.QNo + 1;
            }

            AddNewRecord(ch, qno, -1);
        }
        private void OnInsertRecord(object sender, RoutedEventArgs e)
        {
            QSheetViewItem view = (QSheetViewItem)QSheetListView.SelectedItem;
            // n is the selected row's position; the new record goes between it and the row before.
            int n = QSheetListView.SelectedIndex;
            if (view == null) return;
            int ch = view.ch;
            double qno = view.QNo;

            // １つ前のチャンネル、Q番を取得
            double qno0 = 0.0;
            int qnx = 0;
            // With a row before, the channel and the record to copy come from that row, and the Q
            // number is the midpoint: previous 3 and selected 4 give 3.5. For the first row qno0
            // stays 0, so Q 1 gives 0.5, and record 0 of the selected row's channel is copied.
            if(n>0) {
                QSheetViewItem vw = (QSheetViewItem)QSheetListView.Items[n-1];
                ch = vw.ch;
                qno0 = vw.QNo;
                qnx = vw.qno;
            }
            qno = (qno0 + qno)/2;
            AddNewRecord(ch, qno, qnx);
        }
        private void AddNewRecord(int ch, double q, int qno0)
        {
            RecordDlg dlg = new RecordDlg();
            dlg.RecordDlg_QNo.Text = q.ToString();
            // Channels are 1-based while the combo box index is 0-based.
            dlg.RecordDlg_CH.SelectedIndex = ch - 1;

            // qno0 >= 0のときは挿入指示されたとき、qno0はコピー元のレコード番号
            if (qno0 >= 0)
            {
                // The copied fields only prefill the dialog; the wave file name, path and output
                // group checkboxes are not taken from the source record.
                Record src = source.GetQRecord(ch, qno0);

                dlg.RecordDlg_SeqIn.IsChecked = src.m_IsSeqIn;
                dlg.RecordDlg_ATime.Text = src.GetAtimeString();
                dlg.RecordDlg_Title.Text = src.m_Title;
                dlg.m_IsCtrlCommand = src.m_IsContrlCommand;
                dlg.RecordDlg_PRE.Text = src.m_FaderLevel.ToString();
                dlg.RecordDlg_PAN.Text = src.m_Pan.ToString();
                dlg.RecordDlg_Fin.Text = src.m_FinTime.ToString();
                dlg.RecordDlg_Fout.Text = src.m_FoutTime.ToString();
                dlg.RecordDlg_Delay.Text = src.m_DelayTime.ToString();
                dlg.RecordDlg_Out.IsChecked = src.m_IsSelOutput;
                dlg.RecordDlg_Desc.Text = src.m_Description;
            }

            dlg.m_WaveFileFolder = source.m_WaveFileFolder;
            if (dlg.ShowDialog() == true)
            {
                // The channel is read back from the dialog, so the user may move the new record to
                // another channel.
                ch = dlg.RecordDlg_CH.SelectedIndex + 1;
                Record desc = new Record();

                // Each numeric field goes through Parse, so text that is not a number throws here;
                // the delay is parsed as uint, so a negative delay throws too.
                desc.m_QNo = double.Parse(dlg.RecordDlg_QNo.Text);
                desc.m_IsSeqIn = dlg.RecordDlg_SeqIn.IsChecked.Value;
                desc.SetAtimeString(dlg.RecordDlg_ATime.Text);
                desc.m_Title = dlg.RecordDlg_Title.Text;
                desc.m_WaveFileName = dlg.m_WaveFileName;
                desc.m_WaveFilePath = dlg.m_WaveFilePath;
                desc.m_IsContrlCommand = dlg.m_IsCtrlCommand;
                desc.m_FaderLevel = double.Parse(dlg.RecordDlg_PRE.Text);
                desc.m_Pan = double.Parse(dlg.RecordDlg_PAN.Text);
                desc.m_FinTime = double.Parse(dlg.RecordDlg_Fin.Text);
                desc.m_FoutTime = double.Parse(dlg.RecordDlg_Fout.Text);
                desc.m_DelayTime = uint.Parse(dlg.RecordDlg_Delay.Text);
                desc.m_IsSelOutput = dlg.RecordDlg_Out.IsChecked.Value;
                desc.m_Description = dlg.RecordDlg_Desc.Text;

                // The output checkboxes combine into a bit mask of group flags: M and G1 checked
                // give Const.GR_M | Const.GR_G1.
                UInt32 selOut = 0;
                if (dlg.RecordDlg_OutM.IsChecked == true) selOut |= Const.GR_M;
                if (dlg.RecordDlg_OutG1.IsChecked == true) selOut |= Const.GR_G1;
                if (dlg.RecordDlg_OutG2.IsChecked == true) selOut |= Const.GR_G2;
                if (dlg.RecordDlg_OutX.IsChecked == true) selOut |= Const.GR_X;
                if (dlg.RecordDlg_OutY.IsChecked == true) selOut |= Const.GR_Y;
                if (dlg.RecordDlg_OutON.IsChecked == true) selOut |= Const.GR_ON;
                desc.m_SelGroup = selOut;

                // The folder the dialog ended in becomes the sheet's wave folder and is shown in
                // WaveFileFolder.
                source.m_WaveFileFolder = dlg.m_WaveFileFolder;
                WaveFileFolder.Text = source.m_WaveFileFolder;
                // The play file name from CreatePlayFile is stored on the record, and the sound
                // device is set before AudioOpen opens that file.
                string s = source.CreatePlayFile(dlg.m_WaveFilePath);
                desc.m_PlayFileName = s;
                desc.SetSoundDevice(source.soundDevice);
                desc.AudioOpen(s);

                // Adding changes the sheet, so the view is rebuilt and all channels are reopened
                // and stood by.
                source.AddRecord(ch, desc);
                CreateQSheetView();
                InitializeRecordDisp(true);
                AllWaveOpen();        // Openするだけでなく状態に応じてStandByとStart
                StandByAllFader();
                m_IsQSheetDirty = true;
            }
        }
        private void OnRemoveRecord(object sender, RoutedEventArgs e)
        {
            QSheetViewItem view = (QSheetViewItem)QSheetListView.SelectedItem;
            if (view == null) return;
            if (MessageBox.Show("レコードを削除しますか？", "", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;

            // view.qno is the record's index within its channel, not its Q number QNo.
            int ch = view.ch;
            int index = view.qno;

            // Waves are closed before the record is removed and reopened only after the view and
            // the record display are rebuilt.
            AllWaveClose();
            source.RemoveRecord(ch, index, true);

            CreateQSheetView();
            InitializeRecordDisp(true);
            AllWaveOpen();        // Openするだけでなく状態に応じてStandByとStart
            StandByAllFader();
            m_IsQSheetDirty = true;
        }
        private void OnChDataToSheet(object sender, RoutedEventArgs e)
        {
            // A channel whose numeric field is empty saves 0 for it.
            double qno = 0;
            string title = null;
            string filename = null;
            string desc = null;
            double preset = 0, pan = 0, fin = 0, fout = 0;

            // Every channel is saved in turn with the same range check as OnReNew; a channel
            // without a current record is skipped and the loop goes on.
            for (int ch = 1; ch <= 6; ch++)
            {
                // Numeric values are reset on each pass, so an empty box on this channel does not
                // keep the previous channel's value; the text fields are always overwritten.
                qno = preset = pan = fin = fout = 0;
                switch (ch)
                {
                    case 1:
                        if (CH1QNo.Text != "") qno = double.Parse(CH1QNo.Text);
                        title = CH1Title.Text;
                        filename = CH1File.Text;
                        desc = CH1Description.Text;
                        if (CH1Preset.Text != "") preset = double.Parse(CH1Preset.Text);
                        if (CH1Pan.Text != "") pan = double.Parse(CH1Pan.Text);
                        if (CH1Fin.Text != "") fin = double.Parse(CH1Fin.Text);
                        if (CH1Fout.Text != "") fout = double.Parse(CH1Fout.Text);
                        break;
                    case 2:
                        if (CH2QNo.Text != "") qno = double.Parse(CH2QNo.Text);
                        title = CH2Title.Text;
                        filename = CH2File.Text;
                        desc = CH2Description.Text;
                        if (CH2Preset.Text != "") preset = double.Parse(CH2Preset.Text);
                        if (CH2Pan.Text != "") pan = double.Parse(CH2Pan.Text);
                        if (CH2Fin.Text != "") fin = double.Parse(CH2Fin.Text);
                        if (CH2Fout.Text != "") fout = double.Parse(CH2Fout.Text);
                        break;
                    case 3:
                        if (CH3QNo.Text != "") qno = double.Parse(CH3QNo.Text);
                        title = CH3Title.Text;
                        filename = CH3File.Text;
                        desc = CH3Description.Text;
                        if (CH3Preset.Text != "") preset = double.Parse(CH3Preset.Text);
                        if (CH3Pan.Text != "") pan = double.Parse(CH3Pan.Text);
                        if (CH3Fin.Text != "") fin = double.Parse(CH3Fin.Text);
                        if (CH3Fout.Text != "") fout = double.Parse(CH3Fout.Text);
                        break;
                    case 4:
                        if (CH4QNo.Text != "") qno = double.Parse(CH4QNo.Text);
                        title = CH4Title.Text;
                        filename = CH4File.Text;
                        desc = CH4Description.Text;
                        if (CH4Preset.Text != "") preset = double.Parse(CH4Preset.Text);
                        if (CH4Pan.Text != "") pan = double.Parse(CH4Pan.Text);
                        if (CH4Fin.Text != "") fin = double.Parse(CH4Fin.Text);
                        if (CH4Fout.Text != "") fout = double.Parse(CH4Fout.Text);
                        break;
                    case 5:
                        if (CH5QNo.Text != "") qno = double.Parse(CH5QNo.Text);
                        title = CH5Title.Text;
                        filename = CH5File.Text;
                        desc = CH5Description.Text;
                        if (CH5Preset.Text != "") preset = double.Parse(CH5Preset.Text);
                        if (CH5Pan.Text != "") pan = double.Parse(CH5Pan.Text);
                        if (CH5Fin.Text != "") fin = double.Parse(CH5Fin.Text);
                        if (CH5Fout.Text != "") fout = double.Parse(CH5Fout.Text);
                        break;
                    case 6:
                        if (CH6QNo.Text != "") qno = double.Parse(CH6QNo.Text);
                        title = CH6Title.Text;
                        filename = CH6File.Text;
                        desc = CH6Description.Text;
                        if (CH6Preset.Text != "") preset = double.Parse(CH6Preset.Text);
                        if (CH6Pan.Text != "") pan = double.Parse(CH6Pan.Text);
                        if (CH6Fin.Text != "") fin = double.Parse(CH6Fin.Text);
                        if (CH6Fout.Text != "") fout = double.Parse(CH6Fout.Text);
                        break;
                }

                int index = source.m_QNo[ch];
                if (source.GetQSize(ch) > 0 && index < source.GetQSize(ch))
                {
                    source.SaveData(ch, index, qno, preset, pan, title, filename,
                                    desc, fin, fout);
                    // Unlike OnReNew, this passes true to ResetQNo, and the view is rebuilt once
                    // after the loop rather than for each channel.
                    source.ResetQNo(ch, true);
                    DispRecord(ch);
                    WaveOpen(ch);        // OpenしてそのままStandBy	
                    StandByFader(ch);
                }
            }
            CreateQSheetView();
        }
        private void OnNumberInteger(object sender, RoutedEventArgs e)
        {
            // Renumbers all rows in list order to whole numbers from 1. Adjacent rows that share a
            // Q number get the same number, so 1, 1.5, 1.5, 3 becomes 1, 2, 2, 3.
            double qno = 1;
            double qno0 = double.NaN;

            for (int i = 0; i < QSheetListView.Items.Count; i++)
            {
                QSheetViewItem view = (QSheetViewItem)QSheetListView.Items[i];
                int ch = view.ch;
                int index = view.qno;
                // q is the row's old Q number from the view item, so comparisons use the original
                // values even after earlier records have been renumbered.
                double q = view.QNo;

                Record item = source.GetQRecord(ch, index);
                // A row without a record is skipped and does not advance the running number.
                if (item != null)
                {
                    // NaN is the "not yet seen" marker, so even a first row whose Q number is 0
                    // sets it.
                    if (double.IsNaN(qno0)) qno0 = q;
                    else if (qno0 != q)
                    {
                        // Only the previous row is compared, so 2, 3, 2 becomes 1, 2, 3.
                        qno0 = q; qno++;
                    }
                    item.m_QNo = qno;
                }
            }
            // Renumbering changes cue data, so the view, records and faders are refreshed as after
            // adding a record.
            CreateQSheetView();
            InitializeRecordDisp(true);
            AllWaveOpen();
            StandByAllFader();
            m_IsQSheetDirty = true;
        }

        private void OnSeqIn(object sender, RoutedEventArgs e)
        {
            SetSeqInOut(true);
        }

        private void OnSeqOut(object sender, RoutedEventArgs e)
        {
            SetSeqInOut(false);
        }

        private void SetSeqInOut(bool seq)
        {
            QSheetViewItem view = (QSheetViewItem)QSheetListView.SelectedItem;
            if (view == null) return;
            int ch = view.ch;
            int index = view.qno;

            Record item = source.GetQRecord(ch, index);
            if (item == null) return;

            // Changing the sequence flag can change which cue comes next. The ready cue is
            // therefore set again from m_CurrentReadyQ, the next cue is searched and all next
            // channels are stood by before the display is rebuilt.
            item.m_IsSeqIn = seq;
            source.SetQ(m_CurrentReadyQ);
            SearchNextQ();
            StandByAllNext();

            CreateQSheetView();
            InitializeRecordDisp(false);
            AllWaveOpen();
            StandByAllFader();
            m_IsQSheetDirty = true;
        }

        private void OnClose(object sender, EventArgs e)
        {
            // Waves are closed first. The save prompt appears only when the sheet was changed, and
            // saving has to come before ClearAllQSheet empties the sheet.
            AllWaveClose();

            if (m_IsQSheetDirty && MessageYesNo("Ｑシートが変更されています。保存しますか？", "保存確認"))
            {
                FileSave();
            }

            source.ClearAllQSheet();
            BGMClose();
            // Settings are written last, after BGM is closed.
            InitialSettingWrite();
        }

        private void OnShutdown(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private bool MessageYesNo(string message, string caption)
        {

            // Returns true only for Yes; every other result gives false.
            MessageBoxButton buton = MessageBoxButton.YesNo;

            if (MessageBox.Show(message, caption, buton) == MessageBoxResult.Yes)
            {
                return true;
            }
            else return false;
        }
    }
}
