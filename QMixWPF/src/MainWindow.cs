/*
 * Loads Q sheets and audio files into the mixer window, saves the sheet, and keeps the cue list,
 * the per-channel sound and the per-channel record labels in step with the sheet data held in
 * source. Opening from the dialog or by drag and drop goes through FileOpen. A csv reloads the
 * whole sheet after stopping everything, while an audio or lst file is appended as a new record.
 * Either way FileOpen then runs one fixed refresh chain: wave folder label, AllWaveOpen,
 * StandByAllFader, SearchNextQ, CreateQSheetView and InitializeRecordDisp. Shared state is the
 * per-channel flags in m_ChStatus, the ready and on-air cue numbers, and m_IsQSheetDirty, which
 * tracks unsaved edits. Channels 1 to 6 carry sound, 7 and 8 are the group faders G1 and G2, and 0
 * is the BGM list dialog's gauge.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace QMixWPF {
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window {
        //----------ファイル--------------------
        //----------------------------------------------
        // ファイルオープン
        //----------------------------------------------
        private void OnFileOpen(object sender, RoutedEventArgs e) {

            // The dialog opens in the folder last used for opening or saving.
            var dlg = new CommonOpenFileDialog();

            dlg.InitialDirectory = m_OpenFileFolder;
            dlg.RestoreDirectory = true;

            //ファイルの種類を設定
            dlg.Filters.Add(new CommonFileDialogFilter("Qシート", "*.csv"));
            dlg.Filters.Add(new CommonFileDialogFilter("wavファイル", "*.wav"));
            dlg.Filters.Add(new CommonFileDialogFilter("mp3ファイル", "*.mp3"));
            dlg.Filters.Add(new CommonFileDialogFilter("oggファイル", "*.ogg"));
            dlg.Filters.Add(new CommonFileDialogFilter("m4aファイル", "*.m4a"));
            dlg.Filters.Add(new CommonFileDialogFilter("flacファイル", "*.flac"));
            dlg.Filters.Add(new CommonFileDialogFilter("alacファイル", "*.alac"));
            dlg.Filters.Add(new CommonFileDialogFilter("wmaファイル", "*.wma"));
            dlg.Filters.Add(new CommonFileDialogFilter("連続再生リストファイル", "*.lst"));
            dlg.Filters.Add(new CommonFileDialogFilter("すべてのファイル", "*.*"));

            //ファイルダイアログを表示する
            if (dlg.ShowDialog() == CommonFileDialogResult.Ok) {
                //選択されたファイルを取得
                String fname = dlg.FileName;
                // FileOpen is called with its default channel 1, so an audio file picked here is
                // always added to channel 1, unlike a drop outside the channel areas, which passes
                // -1.
                FileOpen(fname);
                //初期フォルダセット
                int n = fname.LastIndexOf('\\');
                // The folder is kept only when a backslash follows the first character; for
                // example "D:\Show\Act1.csv" stores "D:\Show" for the next dialog.
                if (n > 0) {
                    m_OpenFileFolder = fname.Substring(0, n);
                }
            }
        }

        /// <summary>
        /// The drop target decides the channel: a Grid named Ch1Area to Ch6Area gives 1 to 6, and
        /// any other target leaves -1 so FileOpen picks the channel itself.
        /// </summary>
        private void OnDropFile(object sender, DragEventArgs e) {

            int ch = -1;
            // The check is on the exact runtime type name, so only a plain Grid is matched by
            // name; any other sender keeps -1.
            if (sender.GetType().Name == "Grid") {
                Grid grid = (Grid)sender;
                if (grid.Name == "Ch1Area") {
                    ch = 1;
                } else if (grid.Name == "Ch2Area") {
                    ch = 2;
                } else if (grid.Name == "Ch3Area") {
                    ch = 3;
                } else if (grid.Name == "Ch4Area") {
                    ch = 4;
                } else if (grid.Name == "Ch5Area") {
                    ch = 5;
                } else if (grid.Name == "Ch6Area") {
                    ch = 6;
                }
            }

            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                // Each dropped path is opened in turn with the same channel, and every FileOpen
                // call reruns the full refresh chain, so dropping three files refreshes three
                // times.
                foreach (var fname in ((DataObject)e.Data).GetFileDropList().Cast<string>()) {
                    FileOpen(fname, ch);
                }
            }
        }


        /// <summary>
        /// Dispatches on the lower-cased extension: csv replaces the sheet, a known audio or lst
        /// extension appends a record, and anything else changes no data. The refresh steps at the
        /// end still run in every case.
        /// </summary>
        private void FileOpen(String fname, int ch = 1) {

            // The extension is the text after the last dot, e.g. "D:\Show\Act1.CSV" gives "csv"; a
            // name with no dot, or a dot only at index 0, leaves ext empty.
            int n = fname.LastIndexOf('.');

            string ext = "";
            if (n > 0) {
                ext = fname.Substring(n + 1).ToLower();
            }
            //Qシートファイル
            if (ext == "csv") {
                //マウスカーソルウエイト表示
                Mouse.OverrideCursor = Cursors.Wait;
                //ファイルオープンにより全て停止:wav開く前に必ず実行
                AllStop();
                //タイトルにQシートファイル名表示
                String title = fname.Substring(0, n);
                // The title is the path cut at the extension and then after the last backslash, so
                // "D:\Show\Act1.csv" shows "QMix - Act1".
                n = title.LastIndexOf('\\');
                if (n > 0) {
                    title = title.Substring(n + 1);
                }
                this.Title = "QMix - " + title;
                //ファイルオープンによるQシートの更新
                source.m_QSheetFileName = fname;
                // ReadQSheet takes no argument, so the new file name has to be stored on source
                // before the call.
                source.ReadQSheet();
                //再生表示クリア、NextQ表示クリア
                m_NowOnAirQ = 0;
                // Both cue numbers go to 0, so no row is marked ready or on air until SearchNextQ
                // runs in the refresh chain below.
                m_CurrentReadyQ = 0;

                Mouse.OverrideCursor = Cursors.Arrow;

                // A freshly read sheet matches the file on disk, so it starts clean; appending an
                // audio file below marks it dirty instead.
                m_IsQSheetDirty = false;
            }
            //音響ファイル
            else if (ext == "wav" || ext == "mp3"
                || ext == "m4a" || ext == "flac"
                || ext == "alac" || ext == "wma"
                || ext == "ogg" || ext == "lst") {
                // A negative channel only comes from a drop outside the channel areas. The channel
                // is then taken from the last row of the cue list, which follows the sorted
                // m_QList order. That row can be a G1 or G2 row, giving 7 or 8, and an empty list
                // falls back to 1.
                if (ch < 0) {

                    int cnt = QSheetListView.Items.Count;
                    if (cnt > 0) {
                        //最後のレコードのch取得
                        ch = ((QSheetViewItem)QSheetListView.Items[cnt - 1]).ch;
                    } else {
                        ch = 1;
                    }
                }
                //時間情報付与
                //音響フォルダにコピー
                //Qシートにレコード追記
                source.AddNewFile(fname, ch);
                // The appended record exists only in memory until the sheet is saved.
                m_IsQSheetDirty = true;
            }
            // The order matters: the folder label first, then the channels are opened, then faders
            // are preset from the opened cues, then the next cue is found, and only then are the
            // list and labels drawn with the new ready cue.
            DispWaveFolder();
            //wav開く前に必ず実行
            AllWaveOpen();
            //音響チャンネル初期化：wavファイルを開いてから初期化
            StandByAllFader();
            SearchNextQ();

            CreateQSheetView();
            //レコード情報表示、再生情報クリア
            InitializeRecordDisp(true);
        }

        /// <summary>
        /// Runs the decode loop on the calling thread and returns the output path, or "" when the
        /// decoder reports a cancel.
        /// </summary>
        public String DecodeFile(string filename, bool is_ogg = false) {

            var progress = new Progress<double>((value) =>
                {
                    DecodeProgressBar.Value = value;
                });

            return Decoder(progress, filename, is_ogg);
        }

        /// <summary>
        /// Shows the progress bar and a "decoding" message with just the file name, then awaits the
        /// decode on a worker thread. The Progress object is created here, on the UI thread, so
        /// reports from the worker update the bar through that thread's context. A null result is
        /// turned into "".
        /// </summary>
        public async Task<string> DecodeFileAsync(string filename, bool is_ogg = false) {

            DecodeProgressBar.Visibility = Visibility.Visible;

            string fn = filename;
            // For example "C:\snd\song.ogg" is shown as "song.ogg"; a path without a backslash is
            // shown whole.
            int n = filename.LastIndexOf('\\');
            if (n > 0) {
                fn = filename.Substring(n + 1);
            }
            DispMessage(fn + " デコード中");

            var progress = new Progress<double>((value) =>
                {
                    DecodeProgressBar.Value = value;
                });

            String destfilename = await DecoderAsync(progress, filename, is_ogg);

            DecodeProgressBar.Visibility = Visibility.Hidden;
            ClearMessage();

            if (destfilename == null) {
                return "";
            }
            return destfilename;
        }

        /// <summary>
        /// Task.Run moves Decoder's polling loop off the calling thread so the window stays
        /// responsive while it spins.
        /// </summary>
        async Task<string> DecoderAsync(IProgress<double> progress, String filename, bool is_ogg) {
            return await Task.Run(() =>
                {
                    return Decoder(progress, filename, is_ogg);
                });

        }

        /// <summary>
        /// Starts the Decode object, using its ogg entry point when is_ogg is set, then polls its
        /// flags in a tight loop until it reports cancelled or completed. Cancel is checked first,
        /// so a decoder that sets both returns "". Progress is reported only when the percentage
        /// rises, e.g. readings 10, 10, 25, 20 report 10 and then 25.
        /// </summary>
        String Decoder(IProgress<double> progress, String filename, bool is_ogg) {

            Decode dc = new Decode();
            if (is_ogg) {
                dc.DecodeOgg(filename);
            } else {
                dc.DecodeFile(filename);
            }
            // Starting at 0 means a reading of exactly 0 is never reported.
            double oldvalue = 0;
            while (true) {
                if (dc.IsCanceled) {
                    return "";
                }
                if (dc.IsCompleted) {
                    break;
                }
                if (dc.progress_percent > oldvalue) {
                    oldvalue = dc.progress_percent;
                    progress.Report(oldvalue);
                }
            }
            return dc.destfilename;
        }

        //----------Qシート----------
        //名前を付けて保存
        private void OnFileSaveAs(object sender, RoutedEventArgs e) {
            FileSaveAs();
        }
        /// <summary>
        /// Saves under a name chosen in the dialog, with csv added as the default extension. On
        /// cancel, the sheet's file name, the remembered folder and the dirty flag are all left
        /// unchanged.
        /// </summary>
        private void FileSaveAs() {

            var dlg = new CommonSaveFileDialog();
            dlg.InitialDirectory = m_OpenFileFolder;
            dlg.DefaultExtension = "csv";
            dlg.RestoreDirectory = true;

            //ファイルの種類を設定
            dlg.Filters.Add(new CommonFileDialogFilter("Qシート", "*.csv"));
            dlg.Filters.Add(new CommonFileDialogFilter("すべてのファイル", "*.*"));

            //ファイルダイアログを表示する
            if (dlg.ShowDialog() == CommonFileDialogResult.Ok) {
                //選択されたファイルを取得
                String fname = dlg.FileName;
                //保存
                source.m_QSheetFileName = fname;//ファイルセットしてセーブ
                // The chosen name stays on source, so later plain saves overwrite this file.
                source.SaveQSheet();
                int n = fname.LastIndexOf('\\');
                if (n > 0) {
                    m_OpenFileFolder = fname.Substring(0, n);
                }
                m_IsQSheetDirty = false;
            }
        }

        //上書き保存
        private void OnFileSave(object sender, RoutedEventArgs e) {
            FileSave();
        }
        /// <summary>
        /// With no file name on record, for example a sheet built only from added audio files,
        /// saving falls through to the Save As dialog.
        /// </summary>
        private void FileSave() {
            if ((source.m_QSheetFileName == null) || (source.m_QSheetFileName == "")) {
                FileSaveAs();
                return;
            }
            source.SaveQSheet();
            m_IsQSheetDirty = false;
        }

        /// <summary>
        /// QListView.Sorting builds m_QList, the ordered list of channel and cue-number keys that
        /// the list view is drawn from. An empty sheet also clears the ready cue before the
        /// next-cue label is redrawn.
        /// </summary>
        private void CreateQSheetView() {
            QListView view = new QListView();
            m_QList = view.Sorting(this.source);
            if (m_QList.Count <= 0) {
                m_CurrentReadyQ = 0;
            }
            DispNextQ();
            DisplayQSheetView();
        }

        /// <summary>
        /// Rebuilds every row of the cue list from m_QList, looking up each record in source. It
        /// then optionally scrolls so the ready cue, or the on-air cue when none is ready, is in
        /// view.
        /// </summary>
        private void DisplayQSheetView() {

            if (m_QList == null) {
                QSheetListView.Items.Clear();
                return;
            }

            //一度クリア
            QSheetListView.Items.Clear();

            for (int i = 0; i < m_QList.Count; i++) {

                int ch = m_QList[i].ch;
                int qno = m_QList[i].qno;
                Record rec = source.GetQRecord(ch, qno);

                QSheetViewItem viewitem;
                viewitem = new QSheetViewItem();

                // Channel numbers 7 and 8 are shown as the group names; 1 to 6 are shown as
                // digits.
                if (ch == 7) {              //7はG1
                    viewitem.CH = "G1";
                } else if (ch == 8) {       //8はG2
                    viewitem.CH = "G2";
                } else {
                    viewitem.CH = ch.ToString();
                }
                viewitem.ch = ch;
                viewitem.qno = qno;
                viewitem.title = rec.m_Title;
                viewitem.QNo = rec.m_QNo;
                viewitem.PRE = rec.m_FaderLevel;
                viewitem.PAN = rec.m_Pan;
                viewitem.FIn = rec.m_FinTime;
                viewitem.FOut = rec.m_FoutTime;
                viewitem.file = rec.m_WaveFileName;
                viewitem.description = rec.m_Description;
                viewitem.delay = rec.m_DelayTime;
                viewitem.timing = rec.GetAtimeString();
                viewitem.output = rec.GetGroupString();
                viewitem.status = "no";

                //ファイル名表示
                string wavFolder = source.m_WaveFileFolder;
                string wavFileName = rec.m_WaveFileName;
                string tmp = wavFolder + "\\" + wavFileName;

                // The file column shows the bare name for control commands and for files directly
                // in the wave folder. A file under the wave folder is shown relative to it, e.g.
                // folder "D:\snd" with path "D:\snd\sub\a.wav" shows "sub\a.wav". Any other file
                // is shown as its full path.
                if (rec.m_IsContrlCommand) {
                    viewitem.file = wavFileName;
                } else if (tmp != rec.m_WaveFilePath) {

                    string wavpath = rec.m_WaveFilePath;

                    int LenWF = wavFolder.Length;
                    if ((wavpath.Length > LenWF) && (wavFolder == wavpath.Substring(0, LenWF))) {
                        viewitem.file = wavpath.Substring(LenWF + 1);       //\もいれてLenWF+1
                    } else {
                        viewitem.file = rec.m_WaveFilePath;
                    }
                }

                // Later checks overwrite earlier ones, so the precedence is skip over on_air over
                // ready over no; a cue that is both ready and on air shows on_air.
                if (m_CurrentReadyQ == rec.m_QNo) {
                    viewitem.status = "ready";
                }
                if (m_NowOnAirQ == rec.m_QNo) {
                    viewitem.status = "on_air";
                }
                if (rec.m_IsSeqIn == false) {
                    viewitem.status = "skip";
                }
                this.QSheetListView.Items.Add(viewitem);
            }

            // The row scrolled into view is the matching cue's index plus m_QListDispBackRecord,
            // so a few rows after the cue are visible too. If several rows share the cue number,
            // the last one wins; with no match the offset alone is used.
            if (m_IsQListAutoScroll) {
                //スクロール位置
                int listCnt = m_QList.Count;
                if (listCnt == 0) {
                    return;
                }
                int StartPosition = m_QListDispBackRecord;
                for (int i = 0; i < listCnt; i++) {
                    int ch = m_QList[i].ch;
                    int qno = m_QList[i].qno;
                    Record rec = source.GetQRecord(ch, qno);
                    // When a ready cue exists, the on-air cue is ignored for scrolling even if it
                    // is also found.
                    if (m_CurrentReadyQ > 0) {
                        if (m_CurrentReadyQ == rec.m_QNo) {
                            StartPosition = i + m_QListDispBackRecord;
                        }
                    } else if (m_NowOnAirQ == rec.m_QNo) {
                        StartPosition = i + m_QListDispBackRecord;
                    }
                }
                // The position is capped at the last row, e.g. 20 rows, cue at index 18 and an
                // offset of 3 give 21, which becomes 19.
                if (StartPosition >= listCnt) {
                    StartPosition = listCnt - 1;
                    if (StartPosition < 0) {
                        StartPosition = 0;
                    }
                }

                QSheetViewItem qsvi = (QSheetViewItem)(QSheetListView.Items[StartPosition]);
                QSheetListView.ScrollIntoView(qsvi);
            }
        }

        //次Q表示
        private void DispNextQ() {
            // A cue number of 0 or less means no cue, and the label is emptied rather than showing
            // 0.
            if (m_CurrentReadyQ <= 0) {
                NextQ.Text = null;
                return;
            }
            NextQ.Text = m_CurrentReadyQ.ToString();
        }

        //再生中Q表示
        private void DispCurrentQ() {
            if (m_NowOnAirQ <= 0) {
                CurrentQ.Text = null;
                return;
            }
            CurrentQ.Text = m_NowOnAirQ.ToString();
        }

        //----------音響共通----------
        private void DispWaveFolder() {
            WaveFileFolder.Text = source.m_WaveFileFolder;
        }
        //wav開く前には必ず実行
        private void AllWaveOpen() {
            // Only channels 1 to 6 are opened; 7 and 8 are group faders with no file of their own.
            for (int ch = 1; ch <= 6; ch++) {
                WaveOpen(ch);
            }
        }
        /// <summary>
        /// Prepares one channel's current cue for playback. A channel with no cues is untouched. An
        /// open channel that is still playing is left alone and only flagged with IsSkipQ;
        /// otherwise it is closed first. Control commands and missing files leave the channel
        /// closed.
        /// </summary>
        private void WaveOpen(int ch) {
            if (source.GetQSize(ch) == 0) {
                return;
            }

            //開いている場合
            if (m_ChStatus[ch].IsOpen) {
                if (m_ChStatus[ch].IsPlay) {
                    m_ChStatus[ch].IsSkipQ = true;
                    return;
                } else {
                    WaveClose(ch);
                }
            }

            if (source.IsCtrlCommand(ch)) {
                return;
            }

            string wavepath = source.GetWaveFilePath(ch);
            if (wavepath == null) {
                return;
            }

            if (File.Exists(wavepath) == false) {
                return;
            }

            // The listed file's extension decides the mode, compared in lower case; any other
            // extension leaves the channel closed.
            string ext = source.GetWaveFileExt(ch).ToLower();

            if (ext == "wav" || ext == "mp3" || ext == "ogg"
                || ext == "m4a" || ext == "flac"
                || ext == "alac" || ext == "wma") {
                // The file actually handed to the player comes from GetPlayFilePath and is checked
                // for existence separately from the listed file above.
                wavepath = source.GetPlayFilePath(ch);
                if (wavepath == null) {
                    return;
                }
                if (File.Exists(wavepath) == false) {
                    return;
                }
                SoundSet movie = source.GetSoundSet(ch);
                sound.Standby(ch, wavepath, movie);
                // IsOpen is set only after Standby, and WaveClose relies on it to decide whether
                // the player needs stopping and closing.
                m_ChStatus[ch].IsOpen = true;       //wav開いている
                m_ChStatus[ch].IsBGM = false;
            } else if (ext == "lst") {
                // A lst file puts the channel in BGM mode; setting IsBGM makes a later WaveClose
                // delete the channel's BGM temp file.
                m_ChStatus[ch].IsOpen = true;
                m_ChStatus[ch].IsBGM = true;
                source.OpenBGMFile(ch, wavepath);
                //BGM前処理
                BGMStandBy(ch);
            }
        }
        //wav開く前には必ず実行
        private void AllWaveClose() {
            for (int ch = 1; ch <= 6; ch++) {
                WaveClose(ch);
            }
        }
        /// <summary>
        /// Closes only idle channels, so whatever is playing keeps sounding with its open state
        /// intact.
        /// </summary>
        private void CloseWavesExceptPlayingCH() {
            for (int ch = 1; ch <= 6; ch++) {
                if (m_ChStatus[ch].IsPlay == false) {
                    WaveClose(ch);
                }
            }
        }
        /// <summary>
        /// Stops and closes the player only when the channel is open, but always clears the play
        /// and open flags, so calling it on a closed channel just resets them.
        /// </summary>
        private void WaveClose(int ch) {

            if (m_ChStatus[ch].IsOpen) {
                sound.Stop(ch);
                sound.Close(ch);
            }
            m_ChStatus[ch].IsPlay = false;
            m_ChStatus[ch].IsOpen = false;

            if (m_ChStatus[ch].IsBGM) {
                source.DeleteBGMTmpFile(ch);
                m_ChStatus[ch].IsBGM = false;
            }
        }
        //wav開いたあとに実行
        private void StandByAllFader() {
            // The loop covers 1 to 8, but StandByFader returns at once for 7 and 8, so only the
            // sound channels are preset here.
            for (int ch = 1; ch <= 8; ch++) {
                StandByFader(ch);
            }
        }
        private void StandByFader(int ch) {
            if (ch > 6) {
                //G1,G2はパスする
                return;
            }

            //G1,G2のQ再生中はG1,G2の音量を変更しない
            if (source.IsStopQ(ch) || source.IsFoutQ(ch) || source.IsFdownQ(ch) || source.IsFupQ(ch)) {
                return;
            }

            // Only an idle channel is preset: the fader goes to the cue's level, or to 0 when the
            // cue has a fade-in time, so the fade starts from silence. For example, a preset of 80
            // with a fade-in of 2.0 gives 0. Pan is written straight into sound.m_FaderPan.
            if (!m_ChStatus[ch].IsPlay) {

                double level = source.GetInitFaderLevel(ch);
                if (source.GetFInTime(ch) > 0) {
                    level = 0;
                }
                SetChFader(ch, level);
                sound.m_FaderPan[ch] = source.GetPanLevel(ch);
            }
        }
        //ch=0:BGM、1～6：CH1～CH6,7,8:G1,G2
        public void SetChFader(int ch, double gauge) {

            switch (ch) {
                case 0:
                    m_BGMListDlg.BGMListDLG_Gauge.Value = gauge;
                    break;

                case 1:
                    // The label shows the gauge's stored float rounded to one decimal, e.g. 72.345
                    // is shown as "72.3".
                    Ch1Gauge.Value = (float)gauge;
                    Ch1DispGauge.Text = Ch1Gauge.Value.ToString("F1");
                    break;
                case 2:
                    Ch2Gauge.Value = (float)gauge;
                    Ch2DispGauge.Text = Ch2Gauge.Value.ToString("F1");
                    break;
                case 3:
                    Ch3Gauge.Value = (float)gauge;
                    Ch3DispGauge.Text = Ch3Gauge.Value.ToString("F1");
                    break;
                case 4:
                    Ch4Gauge.Value = (float)gauge;
                    Ch4DispGauge.Text = Ch4Gauge.Value.ToString("F1");
                    break;
                case 5:
                    Ch5Gauge.Value = (float)gauge;
                    Ch5DispGauge.Text = Ch5Gauge.Value.ToString("F1");
                    break;
                case 6:
                    Ch6Gauge.Value = (float)gauge;
                    Ch6DispGauge.Text = Ch6Gauge.Value.ToString("F1");
                    break;

                case 7:
                    G1Gauge.Value = (float)gauge;
                    break;
                case 8:
                    G2Gauge.Value = (float)gauge;
                    break;

                default:
                    break;
            }

            if (ch > 0 && ch <= 6) {
                sound.Volume(ch, gauge);
                return;
            }
            if (ch > 0 && ch <= 8) {
                sound.SetAllVolume();
            }
        }


        /// <summary>
        /// Dispatcher.Invoke runs SetChFader on the window's thread and blocks the calling thread
        /// until it finishes, so other threads can move a fader without touching controls directly.
        /// </summary>
        public void RemoteSetChFader(int ch, double gauge) {

            TimerFading setfader = new TimerFading(this.SetChFader);
            Dispatcher.Invoke(setfader, ch, gauge);
        }

        public void RemoteSetCrossFader(double gauge) {

            TimerSetCrossFader setfader = new TimerSetCrossFader(this.SetCrossFader);
            Dispatcher.Invoke(setfader, gauge);
        }
        /// <summary>
        /// Only moves the cross-fader gauge; no sound call is made here.
        /// </summary>
        public void SetCrossFader(double gauge) {
            XYGauge.Value = (float)gauge;
        }

        /// <summary>
        /// Clears the record labels and progress position of channels 1 to 6.
        /// </summary>
        private void ClearRecordDisp() {
            for (int ch = 1; ch <= 6; ch++) {
                ClearRecord(ch);
                SetProgressPos(ch);
            }
        }
        /// <summary>
        /// Resets the cue position of all eight channels, groups included, passing reset_qno
        /// through, then redraws the labels and progress of the six sound channels.
        /// </summary>
        private void InitializeRecordDisp(bool reset_qno) {
            for (int ch = 1; ch <= 8; ch++) {
                source.ResetQNo(ch, reset_qno);
            }

            for (int ch = 1; ch <= 6; ch++) {
                DispRecord(ch);
                SetProgressPos(ch);
            }
        }
        /// <summary>
        /// Fills one channel's labels from its current cue, with numbers shown to one decimal. The
        /// file box is yellow for a control command, red when a named file is missing (with a red
        /// message), and white otherwise. The cue-number box is gray for a skipped cue and yellow
        /// for the ready cue, checked only when the cue number is above 0.
        /// </summary>
        private void DispRecord(int ch) {

            if (ch <= 0) {
                return;
            }

            switch (ch) {
                case 1:
                    CH1QNo.Text = source.GetQNo(ch).ToString();
                    CH1Title.Text = source.GetTitle(ch);
                    CH1File.Text = source.GetWaveFileName(ch);
                    CH1Description.Text = source.GetDescription(ch);
                    CH1Preset.Text = source.GetInitFaderLevel(ch).ToString("F1");
                    //pan
                    CH1Pan.Text = source.GetPanLevel(ch).ToString("F1");
                    //fin.fout
                    CH1Fin.Text = source.GetFInTime(ch).ToString("F1");
                    CH1Fout.Text = source.GetFOutTime(ch).ToString("F1");
                    //背景色
                    CH1File.Background = Brushes.White;
                    if (source.IsCtrlCommand(ch)) {
                        //コントロールコマンドは黄色
                        CH1File.Background = Brushes.Yellow;
                    } else if ((!source.IsEmptyFileName(ch)) && !source.IsExistFile(ch)) {
                        DispRedMessage("ファイルがありません");
                        CH1File.Background = Brushes.Red;
                    }
                    //Q番号の色
                    CH1QNo.Background = Brushes.White;
                    if (source.GetQNo(ch) > 0) {
                        // Skip is tested before ready, so a skipped cue that is also the ready cue
                        // shows gray.
                        if (source.GetSeqIn(ch) == false) {
                            //スキップ
                            CH1QNo.Background = Brushes.DimGray;
                        } else if (m_CurrentReadyQ == source.GetQNo(ch)) {
                            //次のキュー
                            CH1QNo.Background = Brushes.Yellow;
                        }
                    }
                    break;
                // Cases 2 to 6 repeat case 1 on each channel's own controls, so a change to one
                // case has to be made in all six.
                case 2:
                    CH2QNo.Text = source.GetQNo(ch).ToString();
                    CH2Title.Text = source.GetTitle(ch);
                    CH2File.Text = source.GetWaveFileName(ch);
                    CH2Description.Text = source.GetDescription(ch);
                    CH2Preset.Text = source.GetInitFaderLevel(ch).ToString("F1");
                    //pan
                    CH2Pan.Text = source.GetPanLevel(ch).ToString("F1");
                    //fin.fout
                    CH2Fin.Text = source.GetFInTime(ch).ToString("F1");
                    CH2Fout.Text = source.GetFOutTime(ch).ToString("F1");
                    //背景色
                    CH2File.Background = Brushes.White;
                    if (source.IsCtrlCommand(ch)) {
                        CH2File.Background = Brushes.Yellow;
                    } else if ((!source.IsEmptyFileName(ch)) && !source.IsExistFile(ch)) {
                        DispRedMessage("ファイルがありません");
                        CH2File.Background = Brushes.Red;
                    }
                    //Q番号の色
                    CH2QNo.Background = Brushes.White;
                    if (source.GetQNo(ch) > 0) {
                        if (source.GetSeqIn(ch) == false) {
                            //スキップ
                            CH2QNo.Background = Brushes.DimGray;
                        } else if (m_CurrentReadyQ == source.GetQNo(ch)) {
                            //次のキュー
                            CH2QNo.Background = Brushes.Yellow;
                        }
                    }
                    break;
                case 3:
                    CH3QNo.Text = source.GetQNo(ch).ToString();
                    CH3Title.Text = source.GetTitle(ch);
                    CH3File.Text = source.GetWaveFileName(ch);
                    CH3Description.Text = source.GetDescription(ch);
                    CH3Preset.Text = source.GetInitFaderLevel(ch).ToString("F1");
                    //pan
                    CH3Pan.Text = source.GetPanLevel(ch).ToString("F1");
                    //fin.fout
                    CH3Fin.Text = source.GetFInTime(ch).ToString("F1");
                    CH3Fout.Text = source.GetFOutTime(ch).ToString("F1");
                    //背景色
                    CH3File.Background = Brushes.White;
                    if (source.IsCtrlCommand(ch)) {
                        CH3File.Background = Brushes.Yellow;
                    } else if ((!source.IsEmptyFileName(ch)) && !source.IsExistFile(ch)) {
                        DispRedMessage("ファイルがありません");
                        CH3File.Background = Brushes.Red;
                    }
                    //Q番号の色
                    CH3QNo.Background = Brushes.White;
                    if (source.GetQNo(ch) > 0) {
                        if (source.GetSeqIn(ch) == false) {
                            //スキップ
                            CH3QNo.Background = Brushes.DimGray;
                        } else if (m_CurrentReadyQ == source.GetQNo(ch)) {
                            //次のキュー
                            CH3QNo.Background = Brushes.Yellow;
                        }
                    }
                    break;
                case 4:
                    CH4QNo.Text = source.GetQNo(ch).ToString();
                    CH4Title.Text = source.GetTitle(ch);
                    CH4File.Text = source.GetWaveFileName(ch);
                    CH4Description.Text = source.GetDescription(ch);
                    CH4Preset.Text = source.GetInitFaderLevel(ch).ToString("F1");
                    //pan
                    CH4Pan.Text = source.GetPanLevel(ch).ToString("F1");
                    //fin.fout
                    CH4Fin.Text = source.GetFInTime(ch).ToString("F1");
                    CH4Fout.Text = source.GetFOutTime(ch).ToString("F1");
                    //背景色
                    CH4File.Background = Brushes.White;
                    if (source.IsCtrlCommand(ch)) {
                        CH4File.Background = Brushes.Yellow;
                    } else if ((!source.IsEmptyFileName(ch)) && !source.IsExistFile(ch)) {
                        DispRedMessage("ファイルがありません");
                        CH4File.Background = Brushes.Red;
                    }
                    //Q番号の色
                    CH4QNo.Background = Brushes.White;
                    if (source.GetQNo(ch) > 0) {
                        if (source.GetSeqIn(ch) == false) {
                            //スキップ
                            CH4QNo.Background = Brushes.DimGray;
                        } else if (m_CurrentReadyQ == source.GetQNo(ch)) {
                            //次のキュー
                            CH4QNo.Background = Brushes.Yellow;
                        }
                    }
                    break;
                case 5:
                    CH5QNo.Text = source.GetQNo(ch).ToString();
                    CH5Title.Text = source.GetTitle(ch);
                    CH5File.Text = source.GetWaveFileName(ch);
                    CH5Description.Text = source.GetDescription(ch);
                    CH5Preset.Text = source.GetInitFaderLevel(ch).ToString("F1");
                    //pan
                    CH5Pan.Text = source.GetPanLevel(ch).ToString("F1");
                    //fin.fout
                    CH5Fin.Text = source.GetFInTime(ch).ToString("F1");
                    CH5Fout.Text = source.GetFOutTime(ch).ToString("F1");
                    //背景色
                    CH5File.Background = Brushes.White;
                    if (source.IsCtrlCommand(ch)) {
                        CH5File.Background = Brushes.Yellow;
                    } else if ((!source.IsEmptyFileName(ch)) && !source.IsExistFile(ch)) {
                        DispRedMessage("ファイルがありません");
                        CH5File.Background = Brushes.Red;
                    }
                    //Q番号の色
                    CH5QNo.Background = Brushes.White;
                    if (source.GetQNo(ch) > 0) {
                        if (source.GetSeqIn(ch) == false) {
                            //スキップ
                            CH5QNo.Background = Brushes.DimGray;
                        } else if (m_CurrentReadyQ == source.GetQNo(ch)) {
                            //次のキュー
                            CH5QNo.Background = Brushes.Yellow;
                        }
                    }
                    break;
                case 6:
                    CH6QNo.Text = source.GetQNo(ch).ToString();
                    CH6Title.Text = source.GetTitle(ch);
                    CH6File.Text = source.GetWaveFileName(ch);
                    CH6Description.Text = source.GetDescription(ch);
                    CH6Preset.Text = source.GetInitFaderLevel(ch).ToString("F1");
                    //pan
                    CH6Pan.Text = source.GetPanLevel(ch).ToString("F1");
                    //fin.fout
                    CH6Fin.Text = source.GetFInTime(ch).ToString("F1");
                    CH6Fout.Text = source.GetFOutTime(ch).ToString("F1");
                    //背景色
                    CH6File.Background = Brushes.White;
                    if (source.IsCtrlCommand(ch)) {
                        CH6File.Background = Brushes.Yellow;
                    } else if ((!source.IsEmptyFileName(ch)) && !source.IsExistFile(ch)) {
                        DispRedMessage("ファイルがありません");
                        CH6File.Background = Brushes.Red;
                    }
                    //Q番号の色
                    CH6QNo.Background = Brushes.White;
                    if (source.GetQNo(ch) > 0) {
                        if (source.GetSeqIn(ch) == false) {
                            //スキップ
                            CH6QNo.Background = Brushes.DimGray;
                        } else if (m_CurrentReadyQ == source.GetQNo(ch)) {
                            //次のキュー
                            CH6QNo.Background = Brushes.Yellow;
                        }
                    }
                    break;
                // Channels 7 and 8 have no record labels and fall through here unchanged.
                default:
                    break;
            }
        }
    }
}
