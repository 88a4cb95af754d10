/*
 * Builds the main mixer window: the constructor creates the source, sound, MIDI and setting
 * objects, loads the saved Setting.xml, and then uses the loaded levels for the gauges, channel
 * status slots, level meter, timers, BGM list dialog and cue list size. InitialSettingRead copies
 * saved volumes and routing into sound and mirrors them onto the routing toggles.
 * InitialSettingWrite goes the other way: it builds a fresh Setting from sound's live state and
 * the selected drivers, writes it as XML, and then lets midi write its own settings. Both methods
 * share the setting, sound and midi fields, and a failed read can replace sound and midi outright.
 */
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace QMixWPF {
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window {
        // 音源を開くクラス
        private Source source;

        // 出力を制御するクラス
        public Sound sound;

        // 出力デバイス設定を保存するクラス
        public Setting setting;

        private double max_gauge = 10.0; // ゲージの上限
        /// <summary>
        /// Never assigned here, so it holds the double default of 0.0.
        /// </summary>
        private double min_gauge; // ゲージの下限

        // ウィンドウの初期化が完了しているか
        private bool m_IsInitialized;

        // ファイルを開いた対象フォルダ
        private string m_OpenFileFolder;

        // チャンネル毎のステータスを表す
        public List<ChStatus> m_ChStatus = new List<ChStatus>();
        /// <summary>
        /// Fixed gray with RGB 221, 221, 221.
        /// </summary>
        private System.Windows.Media.Brush default_gray_brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(221, 221, 221)); // 未使用時のフェーダーボタンの色
        private List<QListItem> m_QList; // キューリスト

        private double m_CurrentReadyQ; // 現在のQ
        private double m_NowOnAirQ; // オンエア中のQ

        /// <summary>
        /// Seven timer slots, indices 0 to 6; none are created in this constructor.
        /// </summary>
        private DispatcherTimer[] m_ProgressTimer = new DispatcherTimer[7]; // 再生位置を記録するタイマー

        private DispatcherTimer m_MessageTimer = new DispatcherTimer(); // メッセージ表示を行うためのタイマー

        private DispatcherTimer MeterTimer; // レベルメーターを表示するためのタイマー

        private LevelMeter meter; // レベルメーターの管理を行う

        private BGMListMakeDlg m_BGMListDlg; // BGM リストの作成を行うためのダイアログ

        private string m_PlayingBGMFileName; // 再生中のファイル名

        private DispatcherTimer AutoRunTimer; // AutoRun 用タイマー

        private double m_AutoRunTimerInterval = 100.0; // AutoRun 時に再生位置を確認する時間間隔

        private long m_AutoRunTimeCount; // AutoRun 時に経過時間時間を計測する

        private long m_AutoRunTimeInitCount; // AutoRun 時に再生開始時間を計測する

        private long m_AutoRunTimeLastCount; // AutoRun 時に動作終了時間を計測する

        Stopwatch m_AutoRunTimeWatch; // 実行中の時間を計測する
        private Midi midi; // Midi デバイスの管理用クラス

        private double m_ListViewWidthMargin = 36.0;    // ListView 周りの余白
        private double m_ListViewHeightMargin = 170.0;  // ListView 周りの余白
        /// <summary>
        /// The constructor overwrites this with QSheetListView.Width before resizing the list, so
        /// the XAML width is what gets kept.
        /// </summary>
        private double m_ListViewOriginalWidth = 880.0; // ListView の初期値（実際は xaml 上で、設定されているのでそちらが優先される）

        private bool m_IsQListAutoScroll = true;    // 自動スクロールの有無
        private bool m_IsQSheetDirty;   // キューリストが更新されているかを示す

        /// <summary>
        /// Persisted by InitialSettingWrite and restored by InitialSettingRead when the saved
        /// version is 9.2 or later.
        /// </summary>
        private int m_QListDispBackRecord = 5;  // キューリストで const に戻す Q よりどれぐらい前なら表示するか

        public MainWindow() {
            InitializeComponent();

            // SetParent runs before Initialize for both sound and midi; the catch block of
            // InitialSettingRead rebuilds them in the same order.
            source = new Source(this);
            sound = new Sound();
            setting = new Setting();

            sound.SetParent(this);

            midi = new Midi();
            midi.SetParent(this);

            sound.Initialize();
            midi.Initialize();

            // チャンネル、グループ、マスター各チャンネルの out チェックを ON にセットしておく
            Ch1OutputM.IsChecked = true;
            // These checks are set before InitialSettingRead. When no settings file exists, that
            // method returns before touching the toggles, so all master outputs stay checked.
            Ch2OutputM.IsChecked = true;
            Ch3OutputM.IsChecked = true;
            Ch4OutputM.IsChecked = true;
            Ch5OutputM.IsChecked = true;
            Ch6OutputM.IsChecked = true;

            G1OutputM.IsChecked = true;
            G2OutputM.IsChecked = true;
            MOutput.IsChecked = true;

            //------------------------------------------------------------
            // 以前保存した設定を読み込む
            //------------------------------------------------------------
            InitialSettingRead();

            // This runs after InitialSettingRead because that call can replace sound with a new
            // instance when reading fails. Starting the watch earlier would start the watch of the
            // discarded object.
            sound.m_Watch.Start();

            // 初期メッセージのタイマーをスタートする
            MessageTimerStart();

            // 使用可能なドライバのリストを取得する
            sound.EnumDeviceList(setting);

            // NAudio が使用するドライバを選択する
            sound.SelectSoundDriver();
            // Source クラスにも同じ値を渡しておく
            source.soundDevice = sound.soundDevice;

            // 使用可能な MIDI IN ドライバのリストを取得する
            midi.EnumDeviceList(setting);
            // Enumeration above was given setting, which by now is either the loaded file or a
            // fresh Setting. The MIDI input opens only when midi reports startup connect.
            if (midi.m_IsStartupConnect)
                midi.Start();

            // チャンネルフェーダーの状態管理用
            for (int i = 0; i <= 8; i++)
            {
                // The loop runs for i = 0 to 8, so nine ChStatus entries exist, indices 0 through
                // 8.
                ChStatus a = new ChStatus();
                m_ChStatus.Add(a);
            }

            // Gauges take sound's values, which InitialSettingRead may have just loaded from the
            // file.
            MGauge.Value = sound.m_MasterVolume;
            // 0:master グループ 1, 2
            for (int i = 1; i <= 2; i++)
            {
                // Index 0 is the master, already shown on MGauge above. The switch maps only 1 to
                // G1Gauge and 2 to G2Gauge.
                switch (i)
                {
                    case 1:
                        G1Gauge.Value = sound.m_GroupVolume[1];
                        break;
                    case 2:
                        G2Gauge.Value = sound.m_GroupVolume[2];
                        break;
                }
            }

            XYGauge.Value = sound.m_CrossVolume;

            // 再生時間表示初期化
            InitializeChFader();

            // レベルメーターのサイズ（縦横）を指定してインスタンスを作成
            int w = 40;
            // The meter is created 40 wide and 130 high.
            int h = 130;
            meter = new LevelMeter();
            meter.CreateMeter(w, h);
            MeterTimerStart();

            // The list fills the space beside MainArea. For example, a 1400-wide window with a
            // 480-wide MainArea gives 1400 − 480 − 36 = 884. An 800-high window gives a height of
            // 800 − 170 = 630.
            double window_width = this.Width;
            double main_width = MainArea.Width;
            m_ListViewOriginalWidth = QSheetListView.Width;
            QSheetListView.Width = window_width - main_width - m_ListViewWidthMargin;
            double window_height = this.Height;
            QSheetListView.Height = window_height - m_ListViewHeightMargin;

            MakeBGMListDlg();

            // オートラン再生までの時間を XSheet に表示
            AutoRunTimeTextBox.Text = GetAutoRunTimeFormat(m_AutoRunTimeCount);

            m_AutoRunTimeWatch = new Stopwatch();
            // m_IsInitialized stays false for the whole constructor, including while the IsChecked
            // assignments above run. It becomes true only after this stopwatch is ready.
            m_AutoRunTimeWatch.Reset();

            // ウィンドウの初期化完了
            m_IsInitialized = true;
        }

        /// <summary>
        /// チャンネルフェーダーの時間を表示する
        /// </summary>
        public void InitializeChFader () {
            // Only channels 1 to 6 are reset to position 0; index 0 is not touched.
            for (int i = 1; i <= 6; i++)
            {
                SetChFader(i, 0);
            }
        }

        /// <summary>
        /// 出力で使われる、自分の IntPtr
        /// </summary>
        /// <returns></returns>
        public IntPtr Handle() {
            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            // EnsureHandle creates the Win32 handle if it does not exist yet, so this works even
            // before the window is shown.
            return helper.EnsureHandle();
        }

        /// <summary>
        /// 出力デバイスの設定を保存する
        /// </summary>
        private void InitialSettingWrite() {
            // Despite the variable name, this is the per-user local application data folder.
            string user_documents = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // BGM の設定は BGMClose などで setting に入っているので引き継ぐ
            Setting bgm_setting = setting;
            setting = new Setting();
            setting.m_BGMVolume = bgm_setting.m_BGMVolume;
            setting.m_BGMFOutTime = bgm_setting.m_BGMFOutTime;
            setting.m_BGMListFileName = bgm_setting.m_BGMListFileName;

            try {
                // If the base folder is missing, the method returns at once. Nothing is written,
                // and midi's settings are not saved either.
                if (Directory.Exists(user_documents)) {
                    // Builds the path base\Company\Product\Setting.xml, creating each folder level
                    // if needed. InitialSettingRead reads the same path.
                    user_documents += "\\" + Const.Company;
                    if (Directory.Exists(user_documents) == false)
                        Directory.CreateDirectory(user_documents);

                    user_documents += "\\" + Const.Product;
                    if (Directory.Exists(user_documents) == false)
                        Directory.CreateDirectory(user_documents);


                    user_documents += "\\Setting.xml";

                    // 現在の設定を保存する
                    // Version
                    setting.m_Version = Const.Version;
                    // The version stored here is what InitialSettingRead compares against 9.2.
                    setting.m_IsRead = true;

                    // 前回読み込みに使用したディレクトリ
                    setting.m_OpenFileFolder = m_OpenFileFolder;

                    // out 出力の管理
                    setting.m_MasterVolume = sound.m_MasterVolume;
                    setting.m_CrossVolume = sound.m_CrossVolume;
                    // Output-side arrays use indices 0 to 2 (master, group 1, group 2); channel
                    // arrays below use 0 to 6.
                    for (int i = 0; i <= 2; i++) {
                        setting.m_GroupVolume[i] = sound.m_GroupVolume[i];
                        setting.m_MemberCrossGroup[i] = sound.m_MemberCrossGroup[i];
                        setting.m_MemberMaster[i] = sound.m_MemberMaster[i];
                        setting.m_Output[i] = sound.m_Output[i];
                    }

                    // in のデバイス管理
                    for (int i = 0; i <= 6; i++) {
                        setting.m_ChVolume[i] = sound.m_ChVolume[i];
                        setting.m_MemberGroup[i] = sound.m_MemberGroup[i];
                        setting.m_MemberCross[i] = sound.m_MemberCross[i];
                        setting.m_MemberMasterCH[i] = sound.m_MemberMasterCH[i];
                        setting.m_FaderPan[i] = sound.m_FaderPan[i];
                    }

                    // 接続するサウンドドライバの管理用
                    for (int i = 0; i <= 2; i++) {
                        // Each of the three output slots is reset to the "なし"/"Non" placeholder
                        // with every IsSelected flag cleared. A slot no device claims is saved in
                        // that state.
                        if (setting.m_AudioDevInfo[i] == null)
                            setting.m_AudioDevInfo[i] = new AudioDeviceInfo();
                        setting.m_AudioDevInfo[i].Name = "なし";
                        setting.m_AudioDevInfo[i].Type = "Non";
                        for (int j = 0; j < 3; j++) {
                            setting.m_AudioDevInfo[i].IsSelected[j] = false;
                        }
                    }

                    // DirectSound ドライバリストから、接続したものだけ取得
                    for (int i = 0; i < sound.WaveDeviceList.Count; i++) {
                        AudioDeviceInfo a = sound.WaveDeviceList[i];
                        for (int j = 0; j < 3; j++) {
                            if (a.IsSelected[j] == true) {
                                setting.m_AudioDevInfo[j].Name = a.Name;
                                setting.m_AudioDevInfo[j].Id = a.Id;
                                setting.m_AudioDevInfo[j].IsSelected[j] = true;
                                setting.m_AudioDevInfo[j].Type = a.Type;
                                setting.m_AudioDevInfo[j].dev_num = a.dev_num;
                                setting.m_AudioDevInfo[j].guid = a.guid;
                            }
                        }
                    }

                    // WASAPI ドライバリストから、接続したものだけ取得
                    for (int i = 0; i < sound.WASAPIDeviceList.Count; i++) {
                        AudioDeviceInfo a = sound.WASAPIDeviceList[i];
                        for (int j = 0; j < 3; j++) {
                            if (a.IsSelected[j] == true) {
                                setting.m_AudioDevInfo[j].Name = a.Name;
                                setting.m_AudioDevInfo[j].Id = a.Id;
                                setting.m_AudioDevInfo[j].IsSelected[j] = true;
                                setting.m_AudioDevInfo[j].Type = a.Type;
                                setting.m_AudioDevInfo[j].dev_num = a.dev_num;
                                setting.m_AudioDevInfo[j].guid = a.guid;
                                // Only the WASAPI pass copies the exclusive-mode flag.
                                setting.m_AudioDevInfo[j].IsWASAPIExclusive = a.IsWASAPIExclusive;
                            }
                        }
                    }

                    // ASIO ドライバリストから、接続したものだけ取得
                    for (int i = 0; i < sound.ASIODeviceList.Count; i++) {
                        AudioDeviceInfo a = sound.ASIODeviceList[i];
                        for (int j = 0; j < 3; j++) {
                            if (a.IsSelected[j] == true) {
                                setting.m_AudioDevInfo[j].Name = a.Name;
                                setting.m_AudioDevInfo[j].Id = a.Id;
                                setting.m_AudioDevInfo[j].IsSelected[j] = true;
                                setting.m_AudioDevInfo[j].Type = a.Type;
                                setting.m_AudioDevInfo[j].dev_num = a.dev_num;
                                setting.m_AudioDevInfo[j].guid = a.guid;
                            }
                        }
                    }

                    // slow 中のボリューム
                    setting.m_SlowVolPointHigh = sound.m_SlowVolPointHigh;
                    setting.m_SlowPointSubstVolHigh = sound.m_SlowPointSubstVolHigh;
                    setting.m_SlowVolPointLow = sound.m_SlowVolPointLow;
                    setting.m_SlowPointSubstVolLow = sound.m_SlowPointSubstVolLow;

                    // Q リスト表示
                    setting.m_IsQListAutoScroll = m_IsQListAutoScroll;
                    setting.m_QListDispBackRecord = m_QListDispBackRecord;
                } else {
                    return;
                }
            } catch (Exception ex) {
                // After this message the method still goes on to serialize setting with whatever
                // was filled in before the exception.
                MessageBox.Show("設定ファイルデータの作成に失敗しました。\n" + ex.Message, "エラー",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }

            // XML ファイルに書き込む
            try {
                // The second argument false overwrites any existing file. UTF8Encoding(false)
                // writes no byte-order mark, the same encoding InitialSettingRead uses.
                XmlSerializer serializer = new XmlSerializer(typeof(Setting));
                using (StreamWriter sw = new StreamWriter(
                    user_documents,
                    false,
                    new System.Text.UTF8Encoding(false))) {
                    serializer.Serialize(sw, setting);
                    sw.Close();
                }
            } catch (Exception ex) {
                MessageBox.Show("設定ファイルの書き込みに失敗しました。\n" + ex.Message, "エラー",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }

            // Runs even when the XML write failed, because that failure is caught above.
            midi.MidiDeviceSettingWrite();
        }

        /// <summary>
        /// 以前保存した設定を読み込む
        /// </summary>
        private void InitialSettingRead() {
            string user_documents = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            user_documents += "\\" + Const.Company + "\\" + Const.Product + "\\Setting.xml";

            // With no file, setting stays the fresh instance from the constructor and the toggles
            // keep the constructor's defaults.
            if (File.Exists(user_documents) == false)
                return;

            // When App.m_ReadSetting is false, the file is not parsed. The toggle block below
            // still runs, using sound's current values.
            var read_setting = App.m_ReadSetting;

            // ファイルがある場合は読み込む
            try {
                if (read_setting) {
                    // XML ファイルから読み込む
                    XmlSerializer serializer = new XmlSerializer(typeof(Setting));
                    using StreamReader sr = new StreamReader(
                        user_documents,
                        new System.Text.UTF8Encoding(false));
                    // Replaces the constructor's Setting with the deserialized one. Malformed XML
                    // throws and ends up in the catch block.
                    setting = (Setting)serializer.Deserialize(sr);
                    sr.Close();

                    // バージョンチェック
                    double version = 0.0;
                    // Example: "9.2.1" splits into three parts, becomes "9.2" and passes the
                    // check. "9.1" has only two parts, is used as is, and is rejected. A null
                    // version throws on Split and is handled by the catch block.
                    var strs = setting.m_Version.Split('.');
                    var ver = setting.m_Version;
                    if (strs.Length > 2) { // 通常 0, 1 が入る
                        ver = strs[0] + "." + strs[1];
                    }
                    // If the text does not parse, version stays 0.0 and falls below 9.2, so the
                    // saved file is dropped and defaults are used. The text is always written with
                    // a dot, so it is parsed the same in every culture.
                    double.TryParse(ver, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out version);
                    // On an old version the method returns here, so the toggles are not refreshed
                    // and the AudioDevInfo slots are not filled.
                    if (version < 9.2) {
                        setting = new Setting();
                        return;
                    } else {
                        // 前回読み込みに使用した対象
                        m_OpenFileFolder = setting.m_OpenFileFolder;

                        // out 出力の管理
                        sound.m_MasterVolume = setting.m_MasterVolume;
                        sound.m_CrossVolume = setting.m_CrossVolume;
                        for (int i = 0; i <= 2; i++) {
                            sound.m_GroupVolume[i] = setting.m_GroupVolume[i];
                            sound.m_MemberCrossGroup[i] = setting.m_MemberCrossGroup[i];
                            sound.m_MemberMaster[i] = setting.m_MemberMaster[i];
                            sound.m_Output[i] = setting.m_Output[i];
                        }

                        // in のデバイス管理
                        for (int i = 0; i <= 6; i++) {
                            // Channel volume, group mask, cross mask and pan are restored for
                            // indices 0 to 6.
                            sound.m_ChVolume[i] = setting.m_ChVolume[i];
                            sound.m_MemberGroup[i] = setting.m_MemberGroup[i];
                            sound.m_MemberCross[i] = setting.m_MemberCross[i];
                            sound.m_FaderPan[i] = setting.m_FaderPan[i];
                        }

                        // master の out 出力
                        for (int i = 1; i <= 6; i++) {
                            // Only 1 to 6 are restored, so index 0 of the per-channel master flags
                            // keeps sound's existing value.
                            sound.m_MemberMasterCH[i] = setting.m_MemberMasterCH[i];
                        }

                        // slow 中のボリューム
                        sound.SetSettingParam(setting.m_SlowVolPointLow, setting.m_SlowPointSubstVolLow, setting.m_SlowVolPointHigh, setting.m_SlowPointSubstVolHigh);

                        // These two values are restored only in this branch; without a read they
                        // keep their field defaults.
                        m_IsQListAutoScroll = setting.m_IsQListAutoScroll;
                        m_QListDispBackRecord = setting.m_QListDispBackRecord;
                    }
                }

                // ウィンドウに反映させる
                // トグルの Checked がマスクを作り直すので、保存されたマスクを先に読んでおく
                uint[] member_group = (uint[])sound.m_MemberGroup.Clone();
                Ch1OutputM.IsChecked = sound.m_MemberMasterCH[1];
                Ch2OutputM.IsChecked = sound.m_MemberMasterCH[2];
                Ch3OutputM.IsChecked = sound.m_MemberMasterCH[3];
                Ch4OutputM.IsChecked = sound.m_MemberMasterCH[4];
                Ch5OutputM.IsChecked = sound.m_MemberMasterCH[5];
                Ch6OutputM.IsChecked = sound.m_MemberMasterCH[6];

                G1OutputM.IsChecked = sound.m_MemberMaster[1];
                G2OutputM.IsChecked = sound.m_MemberMaster[2];

                // Group bits come from the clone: 0x02 means group 1 and 0x04 means group 2. For
                // example, a saved mask of 0x06 on channel 3 checks both Ch3OutputG1 and
                // Ch3OutputG2.
                Ch1OutputG1.IsChecked = (member_group[1] & (uint)0x02) == 0x02;
                Ch2OutputG1.IsChecked = (member_group[2] & (uint)0x02) == 0x02;
                Ch3OutputG1.IsChecked = (member_group[3] & (uint)0x02) == 0x02;
                Ch4OutputG1.IsChecked = (member_group[4] & (uint)0x02) == 0x02;
                Ch5OutputG1.IsChecked = (member_group[5] & (uint)0x02) == 0x02;
                Ch6OutputG1.IsChecked = (member_group[6] & (uint)0x02) == 0x02;

                Ch1OutputG2.IsChecked = (member_group[1] & (uint)0x04) == 0x04;
                Ch2OutputG2.IsChecked = (member_group[2] & (uint)0x04) == 0x04;
                Ch3OutputG2.IsChecked = (member_group[3] & (uint)0x04) == 0x04;
                Ch4OutputG2.IsChecked = (member_group[4] & (uint)0x04) == 0x04;
                Ch5OutputG2.IsChecked = (member_group[5] & (uint)0x04) == 0x04;
                Ch6OutputG2.IsChecked = (member_group[6] & (uint)0x04) == 0x04;

                // Cross bits: 0x01 checks X and 0x02 checks Y. For example, a mask of 0x03 checks
                // both.
                Ch1OutputX.IsChecked = (sound.m_MemberCross[1] & (uint)0x01) == 0x01;
                Ch2OutputX.IsChecked = (sound.m_MemberCross[2] & (uint)0x01) == 0x01;
                Ch3OutputX.IsChecked = (sound.m_MemberCross[3] & (uint)0x01) == 0x01;
                Ch4OutputX.IsChecked = (sound.m_MemberCross[4] & (uint)0x01) == 0x01;
                Ch5OutputX.IsChecked = (sound.m_MemberCross[5] & (uint)0x01) == 0x01;
                Ch6OutputX.IsChecked = (sound.m_MemberCross[6] & (uint)0x01) == 0x01;

                Ch1OutputY.IsChecked = (sound.m_MemberCross[1] & (uint)0x02) == 0x02;
                Ch2OutputY.IsChecked = (sound.m_MemberCross[2] & (uint)0x02) == 0x02;
                Ch3OutputY.IsChecked = (sound.m_MemberCross[3] & (uint)0x02) == 0x02;
                Ch4OutputY.IsChecked = (sound.m_MemberCross[4] & (uint)0x02) == 0x02;
                Ch5OutputY.IsChecked = (sound.m_MemberCross[5] & (uint)0x02) == 0x02;
                Ch6OutputY.IsChecked = (sound.m_MemberCross[6] & (uint)0x02) == 0x02;

                // Index 0 is the master out, and 1 and 2 are the group outs.
                MOutput.IsChecked = sound.m_Output[0];
                G1OutputG1.IsChecked = sound.m_Output[1];
                G2OutputG2.IsChecked = sound.m_Output[2];

                // グループの X,Y
                G1OutputX.IsChecked = (sound.m_MemberCrossGroup[1] & (uint)0x01) == 0x01;
                G2OutputX.IsChecked = (sound.m_MemberCrossGroup[2] & (uint)0x01) == 0x01;
                G1OutputY.IsChecked = (sound.m_MemberCrossGroup[1] & (uint)0x02) == 0x02;
                G2OutputY.IsChecked = (sound.m_MemberCrossGroup[2] & (uint)0x02) == 0x02;

                // 接続するサウンドドライバの管理用
                for (int i = 0; i <= 2; i++) {
                    // Makes sure all three driver slots exist for the device enumeration that
                    // follows in the constructor.
                    if (setting.m_AudioDevInfo[i] == null)
                        setting.m_AudioDevInfo[i] = new AudioDeviceInfo();
                }
            } catch {
                // Any exception discards sound and midi, along with anything already loaded into
                // them, and rebuilds both with SetParent before Initialize. Toggles set before the
                // failure keep their state, and the constructor goes on with these new objects.
                sound = new Sound();
                sound.SetParent(this);
                sound.Initialize();
                midi = new Midi();
                midi.SetParent(this);
                midi.Initialize();
                setting = new Setting();
                // The folder now comes from the fresh Setting's default.
                m_OpenFileFolder = setting.m_OpenFileFolder;
                for (int i = 0; i <= 2; i++) {
                    if (setting.m_AudioDevInfo[i] == null)
                        setting.m_AudioDevInfo[i] = new AudioDeviceInfo();
                }
            }
        }
    }
}
