/*
 * Builds, edits, saves and plays a continuous-play BGM list. The BGMList data and the player
 * belong to the parent MainWindow. This window keeps only a bound collection of BGMListItem rows.
 * Most edits call the parent, which returns a BGMList, and DrawList then rebuilds every row from
 * it, so row N always stands for list entry N. Playback starts through the parent by row index,
 * and m_NowPlayIndex (set by SetNextPlay) tells BGMStop which row to reselect. Unless IsClose is
 * set, closing the window only hides it, so the same instance is reused.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace QMixWPF
{
    /// <summary>
    /// One row of the list view: Check mirrors the entry's alive flag, Text is the file name as
    /// stored in the list (relative or full path), and Play marks the row being played.
    /// </summary>
    public class BGMListItem
    {
        public bool Check { get; set; }
        public string Text { get; set; }
        public bool Play { get; set; }
    }

    /// <summary>
    /// BGMListMakeDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class BGMListMakeDlg : Window
    {
        /// <summary>
        /// Owner of the BGMList data and the player; every list change and playback call goes
        /// through it.
        /// </summary>
        MainWindow parent;
        /// <summary>
        /// Bound to the list control and rebuilt in full by CreateViewList, never patched row by
        /// row.
        /// </summary>
        ObservableCollection<BGMListItem> items = new ObservableCollection<BGMListItem>();
        /// <summary>
        /// Row index of the song being played, or -1 when idle; BGMStop does nothing while it is
        /// -1.
        /// </summary>
        int m_NowPlayIndex = -1;
        double m_GaugeLevel;
        /// <summary>
        /// While false, OnClosing cancels the close and hides the window instead.
        /// </summary>
        public bool IsClose;

        // コンストラクタ
        public BGMListMakeDlg(MainWindow parent)
        {
            this.parent = parent;
            this.InitializeComponent();
        }

        /// <summary>
        /// A null list is ignored, leaving the current rows and folder text as they are; otherwise
        /// the folder comes from the list and no row is marked as playing.
        /// </summary>
        public void OpenListFile(BGMList list)
        {
            if (list == null)
            {
                return;
            }
            BGMListDlg_Folder.Text = list.m_Folder;
            CreateViewList(list, -1);
        }

        /// <summary>
        /// The row whose index equals current gets Play set; passing -1 marks none. The collection
        /// is emptied first, so a null list leaves an empty view.
        /// </summary>
        private void CreateViewList(BGMList list, int current)
        {
            items.Clear();
            if (list == null)
            {
                return;
            }
            for (int i = 0; i < list.GetSize(); i++)
            {
                var item = new BGMListItem();
                item.Check = list.IsAlive(i);
                item.Text = list.GetFileName(i);
                item.Play = false;
                if (i == current)
                {
                    item.Play = true;
                }
                items.Add(item);
            }
            BGMListDlg_List.ItemsSource = items;
        }

        /// <summary>
        /// The saved list is built from the rows and the folder text, not from the parent's list,
        /// so it has the order and check states the view shows.
        /// </summary>
        private void CreateListFile(string fname)
        {
            BGMList list = new BGMList();
            list.m_Folder = BGMListDlg_Folder.Text;
            for (int i = 0; i < items.Count; i++)
            {
                BGMListItem item = items[i];
                list.AddFile(item.Text, item.Check);
            }
            parent.SaveBGMFile(fname, list);
        }

        /// <summary>
        /// 連続再生リストファイル開く
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOpenBGMListFile(object sender, RoutedEventArgs e)
        {
            string folder = BGMListDlg_File.Text;
            CommonOpenFileDialog dialog = new CommonOpenFileDialog("連続再生リスト開く");
            dialog.InitialDirectory = folder;
            dialog.Filters.Add(new CommonFileDialogFilter("連続再生リスト", "*.lst"));

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                // Playback is stopped before the new list replaces the rows, so the playing index
                // never points into a different list.
                OnStop(sender, e);
                folder = dialog.FileName;
                BGMListDlg_File.Text = folder;
                // If the parent returns null, OpenListFile leaves the view unchanged.
                BGMList list = parent.OpenBGMFile(folder);
                OpenListFile(list);
            }

            // Turning Topmost on and then off brings this window back to the front after the file
            // dialog closes, without leaving it always on top.
            Topmost = true;
            Topmost = false;
        }

        /// <summary>
        /// 連続再生リストファイル保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSaveBGMListFile(object sender, RoutedEventArgs e)
        {
            string folder = BGMListDlg_File.Text;
            CommonSaveFileDialog dialog = new CommonSaveFileDialog("連続再生リスト保存");
            dialog.InitialDirectory = folder;
            dialog.Filters.Add(new CommonFileDialogFilter("連続再生リスト", "*.lst"));
            // Appended when the chosen name has no extension.
            dialog.DefaultExtension = "lst";
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                folder = dialog.FileName;
                BGMListDlg_File.Text = folder;
                CreateListFile(folder);
            }

            Topmost = true;
            Topmost = false;
        }

        /// <summary>
        /// フォルダー選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWaveFolder(object sender, RoutedEventArgs e)
        {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog("ファイルフォルダー選択");
            dialog.InitialDirectory = BGMListDlg_Folder.Text;

            //フォルダ選択を促すダイアログを開く
            dialog.IsFolderPicker = true;
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                // With IsFolderPicker set, FileName holds the chosen folder path.
                BGMListDlg_Folder.Text = dialog.FileName;
            }

            Topmost = true;
            Topmost = false;
        }

        //----------------------------------------
        // ハンドラ
        //----------------------------------------
        /// <summary>
        ///  音量ゲージ変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GaugeLevel(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider runs from 0 to 10. The value goes to the player and is also stored in the
            // settings so the volume is kept.
            m_GaugeLevel = e.NewValue;
            parent.SetVolume(m_GaugeLevel);
            parent.setting.m_BGMVolume = m_GaugeLevel;
        }

        /// <summary>
        /// 再生開始ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPlayStart(object sender, RoutedEventArgs e)
        {
            parent.DispMessage("");

            // Any current playback is stopped before the new start, even when the list turns out
            // to be empty.
            parent.BGMStop();
            BGMListItem item = (BGMListItem)BGMListDlg_List.SelectedItem;
            int nowIndex = BGMListDlg_List.Items.IndexOf(item);
            // With no selection, the first row is selected and played; an empty list returns here
            // without starting.
            if (nowIndex < 0)
            {
                if (BGMListDlg_List.Items.Count == 0)
                {
                    return;
                }
                BGMListDlg_List.SelectedItem = BGMListDlg_List.Items[0];
                nowIndex = 0;
            }
            // Slot 0 is the same slot that BGMStop and OnCheckBoxClicked read through
            // GetBGMList(0).
            parent.SetBGMFolder(0, BGMListDlg_Folder.Text);
            parent.BGMPlayStart(nowIndex);
            // The add, remove and move buttons stay off while playing; BGMStop and OnFadeOut turn
            // them back on.
            SetButtonEnable(false);
        }

        /// <summary>
        /// MouseButtonEventArgs derives from RoutedEventArgs, so a double click reuses the play
        /// handler for the selected row.
        /// </summary>
        private void OnDblClicked(object sender, MouseButtonEventArgs e)
        {
            OnPlayStart(sender, e);
        }

        /// <summary>
        /// 停止ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStop(object sender, RoutedEventArgs e)
        {
            BGMStop();
        }

        public void BGMStop()
        {
            // Nothing is playing, so there is no row to reselect and the buttons are left as they
            // are.
            if (m_NowPlayIndex < 0)
            {
                return;
            }
            parent.BGMStop();
            BGMList list = parent.GetBGMList(0);
            // Redrawn with -1, so no row keeps the playing mark.
            DrawList(list, -1);
            // The row is read before the index is reset, so the selection lands on the song that
            // was playing; for example, stopping at index 2 selects the third row.
            var item = (BGMListItem)BGMListDlg_List.Items[m_NowPlayIndex];
            BGMListDlg_List.SelectedItem = item;
            m_NowPlayIndex = -1;
            SetButtonEnable(true);
        }

        /// <summary>
        /// 次の再生の曲へ移行
        /// </summary>
        /// <param name="list"></param>
        /// <param name="current"></param>
        public void SetNextPlay(BGMList list, int current)
        {
            // Stored so that a later BGMStop can reselect this row; the redraw marks it as
            // playing.
            m_NowPlayIndex = current;
            DrawList(list, current);
        }

        /// <summary>
        /// リスト表示とリストの作成
        /// </summary>
        /// <param name="list"></param>
        /// <param name="current"></param>
        public void DrawList(BGMList list, int current)
        {
            // CreateViewList clears the collection again; DrawList is the public entry used for
            // every redraw.
            items.Clear();
            CreateViewList(list, current);
        }

        /// <summary>
        /// ファイル追加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFileAdd(object sender, RoutedEventArgs e)
        {
            string folder = BGMListDlg_File.Text;
            CommonOpenFileDialog dialog = new CommonOpenFileDialog("追加");
            dialog.InitialDirectory = folder;
            // Each chosen file is passed to AddFile in the order the dialog returns them.
            dialog.Multiselect = true;
            dialog.Filters.Add(new CommonFileDialogFilter("wavファイル", "*.wav"));
            dialog.Filters.Add(new CommonFileDialogFilter("mp3ファイル", "*.mp3"));
            dialog.Filters.Add(new CommonFileDialogFilter("oggファイル", "*.ogg"));
            dialog.Filters.Add(new CommonFileDialogFilter("m4aファイル", "*.m4a"));
            dialog.Filters.Add(new CommonFileDialogFilter("flacファイル", "*.flac"));
            dialog.Filters.Add(new CommonFileDialogFilter("alacファイル", "*.alac"));
            dialog.Filters.Add(new CommonFileDialogFilter("wmaファイル", "*.wma"));
            dialog.Filters.Add(new CommonFileDialogFilter("すべてのファイル", "*.*"));
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                // Only the list returned for the last file is drawn; when no file comes back, it
                // stays null and nothing is redrawn.
                BGMList last = null;
                foreach (string file in dialog.FileNames)
                {
                    folder = file;
                    last = AddFile(folder);
                }
                if (last != null)
                {
                    DrawList(last, -1);
                }
            }

            Topmost = true;
            Topmost = false;
        }

        /// <summary>
        /// Turns a full path into the name stored in the list. With an empty folder box,
        /// "C:\music\a.wav" sets the folder to "C:\music" and stores "a.wav". With folder
        /// "C:\music" (length 8), "C:\music\b.wav" has '\' at index 8 and is stored as "b.wav",
        /// while "D:\x.wav" keeps its full path.
        /// </summary>
        private BGMList AddFile(string fname)
        {
            int len = BGMListDlg_Folder.Text.Length;
            string folder = null;
            BGMList list;
            if (len == 0)
            {
                int i = fname.LastIndexOf('\\');
                // A path with no backslash, or one only at index 0, is kept whole and folder stays
                // null.
                if (i > 0)
                {
                    folder = fname.Substring(0, i);
                    BGMListDlg_Folder.Text = folder;
                    fname = fname.Substring(i + 1);
                }
            }
            else
            {
                if (fname.Length > len)
                {
                    folder = fname.Substring(0, len);
                } else
                {
                    folder = fname;
                }
                // The comparison is an ordinal, case-sensitive string match, and the folder must
                // end at a separator. A path that differs only in letter case, or the folder
                // itself, is kept whole.
                if (folder == BGMListDlg_Folder.Text && fname.Length > len && fname[len] == '\\')
                {
                    fname = fname.Substring(len + 1);
                }
            }
            list = parent.AddBGMFile(fname);
            // The list's folder is set only when the folder box was empty on entry; it is null if
            // no folder could be split off.
            if (len == 0)
            {
                list.m_Folder = folder;
            }
            return list;
        }

        /// <summary>
        /// 削除ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFileRemove(object sender, RoutedEventArgs e)
        {
            var item = (BGMListItem)BGMListDlg_List.SelectedItem;
            // With no selection the index is negative and nothing is removed.
            int index = BGMListDlg_List.Items.IndexOf(item);
            if (index < 0)
            {
                return;
            }
            // Removal goes by row index, which matches the list entry because rows are built in
            // list order.
            BGMList list = parent.RemoveBGMFile(index);
            DrawList(list, -1);
        }

        /// <summary>
        /// クリアーボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClear(object sender, RoutedEventArgs e)
        {
            OnStop(sender, e);
            parent.RemoveAllBGMFile();
            // The rows are cleared directly because no list is returned here; unlike
            // OnNewBGMListFile, the file and folder boxes are kept.
            items.Clear();
        }

        /// <summary>
        /// 上に移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUp(object sender, RoutedEventArgs e)
        {
            var item = (BGMListItem)BGMListDlg_List.SelectedItem;
            int index = BGMListDlg_List.Items.IndexOf(item);

            // The top row and the no-selection case (-1) are skipped. After the redraw, the
            // selection follows the moved song; for example, moving index 3 up selects index 2.
            if (index > 0)
            {
                BGMList list = parent.UpBGMFileIndex(index);
                DrawList(list, -1);
                BGMListDlg_List.SelectedItem = BGMListDlg_List.Items[index - 1];
            }
        }

        /// <summary>
        /// 下に移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDown(object sender, RoutedEventArgs e)
        {
            var item = (BGMListItem)BGMListDlg_List.SelectedItem;
            if (item == null)
            {
                return;
            }
            int index = BGMListDlg_List.Items.IndexOf(item);
            if (index < 0)
            {
                return;
            }
            // The last row cannot move down; for example, with 4 rows only indexes 0 to 2 qualify.
            if (index < (BGMListDlg_List.Items.Count - 1))
            {
                BGMList list = parent.DownBGMFileIndex(index);
                DrawList(list, -1);
                BGMListDlg_List.SelectedItem = BGMListDlg_List.Items[index + 1];
            }
        }

        /// <summary>
        /// フェードアウト
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFadeOut(object sender, RoutedEventArgs e)
        {
            double time;
            // Text that does not parse as a number starts no fade.
            if (!double.TryParse(BGMListDLG_FOTime.Text, out time))
            {
                return;
            }
            parent.BGMFOut(time);
            // The editing buttons come back on as soon as the fade starts.
            SetButtonEnable(true);
        }

        /// <summary>
        /// Window ハンドラ群
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!IsClose)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void OnCheckBoxClicked(object sender, RoutedEventArgs e)
        {
            // Copies the Check state of every row, not only the clicked one, into the parent's
            // list entry at the same index.
            BGMList list = parent.GetBGMList(0);
            for (int i = 0; i < items.Count; i++)
            {
                list.SetAlive(i, items[i].Check);
            }
        }

        /// <summary>
        /// 新規作成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNewBGMListFile(object sender, RoutedEventArgs e)
        {
            // Both boxes are emptied first, so the next added file sets the folder again through
            // AddFile.
            BGMListDlg_File.Text = "";
            BGMListDlg_Folder.Text = "";
            OnStop(sender, e);
            parent.RemoveAllBGMFile();
            items.Clear();
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                // Dropped files arrive as a string array, which the as-cast accepts as
                // IEnumerable<string>.
                var list = e.Data.GetData(System.Windows.DataFormats.FileDrop) as IEnumerable<string>;
                BGMList last = null;
                foreach (string s in list)
                {
                    last = AddFile(s);
                }
                if (last != null)
                {
                    // The redraw keeps the playing mark on m_NowPlayIndex, or marks none when it
                    // is -1.
                    DrawList(last, m_NowPlayIndex);
                }
            }
        }

        /// <summary>
        /// Only the list-editing buttons are switched; the play, stop and fade controls are not
        /// touched.
        /// </summary>
        private void SetButtonEnable(bool is_enable)
        {
            BGMListDlg_Up.IsEnabled = is_enable;
            BGMListDlg_Down.IsEnabled = is_enable;
            BGMListDlg_Add.IsEnabled = is_enable;
            BGMListDlg_Remove.IsEnabled = is_enable;
        }
    }
}
