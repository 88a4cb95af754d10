/*
 * Dialog for entering one cue. The channel list offers 1 to 6 plus G1 and G2, and the file box
 * offers the control-command keywords. OnRef browses for an audio or list file; it stores the full
 * path in m_WaveFilePath and shows only the file name in the box. OnOK requires a title and a file
 * or command. It marks the entry as a command when the text exactly matches a keyword, then closes
 * with a true result. The caller reads the public fields after that.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;


namespace QMixWPF
{
    /// <summary>
    /// RecordDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class RecordDlg : Window
    {
        /// <summary>
        /// Browse start folder. OnRef fills it from the first chosen file only when it is null or
        /// empty.
        /// </summary>
        public string m_WaveFileFolder;
        /// <summary>
        /// Holds the full path from OnRef, or the keyword itself for a command. A file name typed
        /// without browsing leaves this at "" or the last browsed path.
        /// </summary>
        public string m_WaveFilePath;
        public string m_WaveFileName;
        public bool m_IsCtrlCommand;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RecordDlg()
        {
            InitializeComponent();

            // Item order: indices 0 to 5 are "1" to "6", index 6 is "G1" and index 7 is "G2".
            for (int i = 1; i <= 6; i++)
            {
                this.RecordDlg_CH.Items.Add(i.ToString());
            }
            this.RecordDlg_CH.Items.Add("G1");
            this.RecordDlg_CH.Items.Add("G2");
            this.RecordDlg_File.Items.Add(Const.KEY_STOP);
            this.RecordDlg_File.Items.Add(Const.KEY_FOUT);
            this.RecordDlg_File.Items.Add(Const.KEY_FUP);
            this.RecordDlg_File.Items.Add(Const.KEY_FDOWN);
            this.RecordDlg_File.Items.Add(Const.KEY_UP);
            this.RecordDlg_File.Items.Add(Const.KEY_DOWN);
            this.RecordDlg_File.Items.Add(Const.KEY_PAUSE);
            this.RecordDlg_File.Items.Add(Const.KEY_CONT);

            // These defaults match Record's field initialisers: fader 8.0 and SeqIn on.
            // "00:00:00.0" parses to 0 through SetAtimeString.
            this.RecordDlg_QNo.Text = "1";
            this.RecordDlg_CH.SelectedIndex = 0;
            this.RecordDlg_SeqIn.IsChecked = true;
            this.RecordDlg_ATime.Text = "00:00:00.0";
            this.RecordDlg_PRE.Text = "8.0";
            this.RecordDlg_PAN.Text = "0.0";
            this.RecordDlg_Fin.Text = "0.0";
            this.RecordDlg_Fout.Text = "0.0";
            this.RecordDlg_Delay.Text = "0";
            this.RecordDlg_Out.IsChecked = false;
            this.m_WaveFilePath = "";
        }

        /// <summary>
        /// OK ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOK(object sender, RoutedEventArgs e)
        {
            // A failed check only shows a message in RecordDlg_Message and keeps the dialog open.
            if (RecordDlg_Title.Text == "")
            {
                RecordDlg_Message.Text = "タイトルをつけてください";
                return;
            }

            if (RecordDlg_File.Text == "")
            {
                RecordDlg_Message.Text = "ファイル/コマンドを指定してください";
                return;
            }

            // The match is exact and case-sensitive, so a keyword typed in any other form is
            // treated as a file name.
            if (RecordDlg_File.Text == Const.KEY_STOP
                || RecordDlg_File.Text == Const.KEY_FOUT
                || RecordDlg_File.Text == Const.KEY_FUP
                || RecordDlg_File.Text == Const.KEY_FDOWN
                || RecordDlg_File.Text == Const.KEY_UP
                || RecordDlg_File.Text == Const.KEY_DOWN
                || RecordDlg_File.Text == Const.KEY_PAUSE
                || RecordDlg_File.Text == Const.KEY_CONT)
            {
                m_WaveFilePath = RecordDlg_File.Text;
                m_WaveFileName = RecordDlg_File.Text;
                m_IsCtrlCommand = true;
            }
            else
            {
                // For a file, only the name is taken from the box. m_WaveFilePath keeps whatever
                // OnRef stored.
                m_WaveFileName = RecordDlg_File.Text;
                m_IsCtrlCommand = false;
            }
            // Setting DialogResult closes the window and makes ShowDialog return true.
            this.DialogResult = true;
        }

        /// <summary>
        /// キャンセル ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 参照ダイアログ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRef(object sender, RoutedEventArgs e)
        {
            CommonOpenFileDialog dlg = new CommonOpenFileDialog
            {
                InitialDirectory = this.m_WaveFileFolder,
            };
            dlg.Filters.Add(new CommonFileDialogFilter("wavファイル", "*.wav"));
            dlg.Filters.Add(new CommonFileDialogFilter("mp3ファイル", "*.mp3"));
            dlg.Filters.Add(new CommonFileDialogFilter("m4aファイル", "*.m4a"));
            dlg.Filters.Add(new CommonFileDialogFilter("flacファイル", "*.flac"));
            dlg.Filters.Add(new CommonFileDialogFilter("alacファイル", "*.alac"));
            dlg.Filters.Add(new CommonFileDialogFilter("wmaファイル", "*.wma"));
            dlg.Filters.Add(new CommonFileDialogFilter("oggファイル", "*.ogg"));
            dlg.Filters.Add(new CommonFileDialogFilter("連続再生リストファイル", "*.lst"));
            dlg.Filters.Add(new CommonFileDialogFilter("すべてのファイル", "*.*"));
            if (dlg.ShowDialog() == CommonFileDialogResult.Ok)
            {
                string fullpath = dlg.FileName;
                this.m_WaveFilePath = fullpath;
                // The path is split at the last backslash: "C:\snd\a.wav" gives folder "C:\snd"
                // and shows "a.wav".
                int sp = fullpath.LastIndexOf('\\');
                if (sp >= 0)
                {
                    string folder = fullpath.Substring(0, sp);
                    // 条件付きで、フォルダ名更新。
                    if (this.m_WaveFileFolder == null || this.m_WaveFileFolder == "")
                    {
                        this.m_WaveFileFolder = folder;
                    }
                    // ファイル名だけに。
                    fullpath = fullpath.Substring(sp + 1);
                }
                RecordDlg_File.Text = fullpath;
            }
            // Runs after the file dialog closes, whether or not a file was chosen.
            this.Topmost = true;
        }
    }
}
