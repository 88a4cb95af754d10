/*
 * Runs the BGM channel (channel 0) and several other parts of the main window: the autorun clock,
 * the settings, MIDI and wave-format dialogs, F1–F6 playback keys, help documents and the
 * status-bar message. BGM list edits are passed to source, and the updated BGMList comes back for
 * the list dialog to redraw. The autorun clock keeps m_AutoRunTimeCount as the stopwatch's elapsed
 * milliseconds plus m_AutoRunTimeInitCount, starting from the time typed in the text box. Each
 * DispatcherTimer tick moves the count forward and calls AutoStartQ, which starts the ready cue
 * once the count passes its autorun time. The Remote* methods let other threads reach this state
 * through the window's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO;
using System.Diagnostics;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace QMixWPF
{
  public partial class MainWindow : Window
  {
    public void SetBGMFolder(int ch, string folder)
    {
      source.SetBGMFolder(ch, folder);
    }

    /// <summary>
    /// Readies the file at the channel's current list position; a null name or a missing file shows
    /// a red message and returns false. Only channels above 0 get their progress range set here.
    /// </summary>
    private bool BGMStandBy(int ch)
    {
      string fname = source.GetCurrentBGMFile(ch);
      if (fname == null || !(File.Exists(fname)))
      {
        DispRedMessage("ファイルがありません");
        return false;
      }
      bool is_ok = BGMStandBy(ch, fname);
      if (ch > 0)
      {
        SetProgressRange(ch);
      }
      return is_ok;
    }

    /// <summary>
    /// The extension is the text after the last dot, lowercased, so "Song.OGG" gives "ogg"; a name
    /// with no dot leaves ext null and is played as it is. Returns true once sound.Standby has been
    /// called.
    /// </summary>
    private bool BGMStandBy(int ch, string fname)
    {
      if (fname == null) return false;

      string ext = null;
      int n = fname.LastIndexOf('.');
      if (n >= 0)
      {
        ext = fname.Substring(n + 1);
        ext = ext.ToLower();
      }
      string oggname = fname;
      // Ogg files are first decoded to another file, and that file is what gets played. The
      // decoded name is kept on the channel list entry, while m_PlayingBGMFileName keeps the
      // source name.
      if (ext == "ogg")
      {
        oggname = DecodeFile(fname, true);
        source.m_BGMList[ch].m_TmpPlayingBGMCompFile = oggname;
        m_PlayingBGMFileName = fname;
      }
      else
      {
        m_PlayingBGMFileName = fname;
      }
      sound.Standby(ch, oggname, null);
      return true;
    }

    /// <summary>
    /// Marks channel 0 as an open BGM channel and moves the list to index. Progress and playback
    /// start only if standby succeeded. The index is then read back from source, so the dialog's
    /// next-play mark follows the position source now holds.
    /// </summary>
    public void BGMPlayStart(int index)
    {
      m_ChStatus[0].IsOpen = true;
      m_ChStatus[0].IsBGM = true;
      source.SetBGMListIndex(0, index);

      if (BGMStandBy(0))
      {
        ProgressTimerStart(0);
        sound.Play(0);
        // 次曲の更新
        index = source.GetCurrentBGMIndex(0);
        m_BGMListDlg.SetNextPlay(source.GetBGMList(0), index);
      }
    }

    /// <summary>
    /// Builds the BGM list dialog from the saved settings; an empty list file name skips loading a
    /// list. The fade-out time is shown with one decimal, e.g. 3 becomes "3.0".
    /// </summary>
    private void MakeBGMListDlg()
    {
      m_BGMListDlg = new BGMListMakeDlg(this);
      if (setting.m_BGMListFileName != "")
      {
        var list = source.OpenBGMFile(0, setting.m_BGMListFileName);
        m_BGMListDlg.OpenListFile(list);
        m_BGMListDlg.BGMListDlg_File.Text = setting.m_BGMListFileName;
      }
      m_BGMListDlg.BGMListDLG_Gauge.Value = setting.m_BGMVolume;
      m_BGMListDlg.BGMListDLG_FOTime.Text = setting.m_BGMFOutTime.ToString("F1");
    }

    private void OnShowBGMListDlg(object sender, RoutedEventArgs e)
    {
      m_BGMListDlg.Show();
    }

    public BGMList OpenBGMFile(string fname)
    {
      var list = source.OpenBGMFile(0, fname);
      return list;
    }

    public BGMList ReadBGMFile(string fname)
    {
      var list = source.ReadBGMFile(fname);
      return list;
    }

    public void SaveBGMFile(string fname, BGMList list)
    {
      source.SaveBGMFile(fname, list);
    }

    public BGMList GetBGMList(int ch)
    {
      var list = source.GetBGMList(ch);
      return list;
    }

    /// <summary>
    /// Clearing IsFadeOut here undoes the flag set by BGMFOut, so a stopped channel is no longer
    /// marked as fading.
    /// </summary>
    public void BGMStop()
    {
      WaveClose(0);
      ProgressTimerStop(0);
      m_ChStatus[0].IsFadeOut = false;
    }

    /// <summary>
    /// This method and the edit methods below act on channel 0 only and return the list that source
    /// hands back, which the caller uses to redraw.
    /// </summary>
    public BGMList AddBGMFile(string fname)
    {
      var list = source.AddBGMFile(0, fname);
      return list;
    }

    public BGMList RemoveBGMFile(int n)
    {
      var list = source.RemoveBGMFile(0, n);
      return list;
    }

    public BGMList RemoveAllBGMFile()
    {
      var list = source.RemoveAllBGMFile(0);
      return list;
    }

    public BGMList UpBGMFileIndex(int n)
    {
      var list = source.UpBGMFileIndex(0, n);
      return list;
    }

    public BGMList DownBGMFileIndex(int n)
    {
      var list = source.DownBGMFileIndex(0, n);
      return list;
    }

    /// <summary>
    /// The flag is set before the fade starts; BGMStop is what clears it.
    /// </summary>
    public void BGMFOut(double fouttime)
    {
      m_ChStatus[0].IsFadeOut = true;
      sound.StartFadeOut(0, fouttime, 0);
    }

    /// <summary>
    /// Writes the fade-out time and list file name back to the settings, then sets IsClose before
    /// calling Close, so the flag is already true while the dialog handles its closing.
    /// </summary>
    private void BGMClose()
    {
      // A fade-out time box that does not hold a number keeps the saved time.
      if (double.TryParse(m_BGMListDlg.BGMListDLG_FOTime.Text, out double fotime)) setting.m_BGMFOutTime = fotime;
      setting.m_BGMListFileName = m_BGMListDlg.BGMListDlg_File.Text;

      m_BGMListDlg.IsClose = true;
      m_BGMListDlg.Close();
    }

    #region オートラン関係のコード
    private void OnAutoRunRun(object sender, RoutedEventArgs e)
    {
      OnAutoRunRun();
    }

    /// <summary>
    /// オートランスタート関連の挙動を他スレッドから呼ぶためのメソッド
    /// </summary>
    public void RemoteOnAutoRunRun()
    {
      // Dispatcher.Invoke runs the delegate on the window's UI thread and blocks the caller until
      // it finishes. This is needed because the text box and the DispatcherTimer belong to that
      // thread.
      var del = new TimerOnAutoRunRun(OnAutoRunRun);
      this.Dispatcher.Invoke(del);
    }

    /// <summary>
    /// Example: "00:01:05.3" gives 65300 ms. If the stopwatch already shows 2000 ms, the init count
    /// is 63300, so the next tick yields about 65300 plus the time since then. LastCount equals
    /// Count here, so the first AutoStartQ call takes its exact-match branch.
    /// </summary>
    public void OnAutoRunRun()
    {
      string time = AutoRunTimeTextBox.Text;
      m_AutoRunTimeCount = GetAutoRunTimeFromString(time);
      m_AutoRunTimeInitCount = m_AutoRunTimeCount - m_AutoRunTimeWatch.ElapsedMilliseconds;  // m_AutoRunTimeWatch が回っていなければ 0 と同じなので問題ない。
      m_AutoRunTimeLastCount = m_AutoRunTimeCount;
      AutoStartQ();
      AutoRunTimerStart();
    }

    /// <summary>
    /// オートラン再開関連の挙動を他スレッドから呼ぶためのメソッド
    /// </summary>
    public void RemoteOnAutoRunRestart()
    {
      var del = new TimerOnAutoRunRestart(OnAutoRunRestart);
      this.Dispatcher.Invoke(del);
    }

    /// <summary>
    /// The order matters: OnAutoRunZeroReset writes "00:00:00.0" into the text box, and
    /// OnAutoRunRun then reads that text, so the run restarts from zero.
    /// </summary>
    public void OnAutoRunRestart()
    {
      CallQNo(0); // Cue時間なしでCall
      OnAutoRunZeroReset();  // ゼロリセットする
      OnAutoRunRun();
    }

    /// <summary>
    /// Stopwatch.Start continues from any elapsed time it already holds, which OnAutoRunRun has
    /// already subtracted into the init count.
    /// </summary>
    private void AutoRunTimerStart()
    {
      m_AutoRunTimeWatch.Start();
      // A new timer is created on each start, so a timer still running from an earlier start is
      // stopped first and only one ticks.
      AutoRunTimer?.Stop();
      AutoRunTimer = new DispatcherTimer();
      AutoRunTimer.Interval = TimeSpan.FromMilliseconds(m_AutoRunTimerInterval);
      AutoRunTimer.Tick += new EventHandler(AutoRunTimerTick);
      AutoRunTimer.Start();
    }

    //　オートランのためのタイマーの進行
    private void AutoRunTimerTick(object sender, EventArgs e)
    {
      // The previous tick's count is kept so that AutoStartQ checks the window (last, now]. A cue
      // whose time falls between two ticks then fires on the later tick, and only once.
      m_AutoRunTimeLastCount = m_AutoRunTimeCount;
      m_AutoRunTimeCount = m_AutoRunTimeWatch.ElapsedMilliseconds + m_AutoRunTimeInitCount;
      AutoStartQ();
      string disp = GetAutoRunTimeFormat(m_AutoRunTimeCount);
      AutoRunTimeTextBox.Text = disp;
    }

    /// <summary>
    /// AutoCueの条件が合った場合に Q を始動する
    /// </summary>
    private void AutoStartQ() {
      // 計時の誤差を踏まえて、AutoRunTime を m_AutoRunTimeLastCount 以下のもの（非常に古いもの）はやめて
      // m_AutoRunTimeLastCount と m_AutoRunTimeCount の間の AutoRunTime を持つ Q を抜き出して実行する
      // また、m_AutoRunTimeCount < AutoRunTime なら Q はまだ実行しない。
      if (m_AutoRunTimeCount == m_AutoRunTimeLastCount) {
        // オートラン時刻がまだ動いていないので、現在時刻の Q がないかどうか調べる（カウントの遅れがない保険）
        for (int i = 1; i <= 8; i++) {
          // Only the slots 1–8 holding the current ready Q number are checked. The method returns
          // after the first OnQStart, so at most one start happens per call.
          if (source.GetQNo(i) == m_CurrentReadyQ) {
            if (source.GetAutoRunTime(i) == m_AutoRunTimeCount) {
              OnQStart();
              return;
            }
          }
        }
      }
      else {
        // オートラン計時が動いているので、オートラン時刻（AutoRunTime）がこの Q よりあとで、now よりあとでない Q を
        // 探して、実行する。
        for (int i = 1; i <= 8; i++) {
          if (source.GetQNo(i) == m_CurrentReadyQ) {
            uint AutoRunTime = source.GetAutoRunTime(i);
            // The long and uint values are compared as long. Example: with last=4900 and
            // count=5000, a time of 5000 fires, while 4900 does not, because it belonged to the
            // previous window.
            if (m_AutoRunTimeLastCount < AutoRunTime && AutoRunTime <= m_AutoRunTimeCount) {
              OnQStart();
              return;
            }
          }
        }
      }
    }

    /// <summary>
    /// オートランストップ関連の挙動を他スレッドから呼ぶためのメソッド
    /// </summary>
    public void RemoteOnAutoRunStop() {
      var del = new TimerOnAutoRunStop(OnAutoRunStop);
      this.Dispatcher.Invoke(del);
    }

    private void OnAutoRunStop(object sender, RoutedEventArgs e) {
      OnAutoRunStop();
    }

    /// <summary>
    /// The timer is dropped and the stopwatch is zeroed, so the next run's init count equals the
    /// typed time. The count and the text box keep their last values, so the shown time stays on
    /// screen.
    /// </summary>
    private void OnAutoRunStop() {
      if (AutoRunTimer != null) {
        AutoRunTimer.Stop();
        AutoRunTimer = null;
      }
      m_AutoRunTimeWatch.Stop();
      m_AutoRunTimeWatch.Reset();
    }

    private void OnAutoRunZeroReset(object sender, RoutedEventArgs e) {
      OnAutoRunZeroReset();
    }

    /// <summary>
    /// Stopwatch.Reset both stops the watch and sets its elapsed time to zero; the DispatcherTimer
    /// itself is not touched here.
    /// </summary>
    public void OnAutoRunZeroReset() {
      m_AutoRunTimeCount = 0;
      m_AutoRunTimeWatch.Reset();
      string disp = GetAutoRunTimeFormat(m_AutoRunTimeCount);
      AutoRunTimeTextBox.Text = disp;
    }

    /// <summary>
    /// Sets the clock to the earliest autorun time among the slots holding the current ready Q.
    /// is_first makes the first match the starting value, e.g. times 3000 and 1500 give 1500. If no
    /// slot matches, the result is 0.
    /// </summary>
    private void OnAutoRunQListTimeSet(object sender, RoutedEventArgs e) {
      bool is_first = false;
      uint autorun_time = 0;  // uint の MaxValue でここを初期化するとこの後の処理がしんどいから先に0で走ってみる
      for (int i = 1; i <= 8; i++) {
        // オートランの時刻設定
        if (source.GetQNo(i) == m_CurrentReadyQ) {
          uint t = source.GetAutoRunTime(i);
          if (is_first == false) {
            autorun_time = t;
            is_first = true;
          }
          else {
            if (autorun_time > t) {
              autorun_time = t;
            }
          }
        }
      }
      m_AutoRunTimeCount = autorun_time;
      string disp = GetAutoRunTimeFormat(m_AutoRunTimeCount);
      AutoRunTimeTextBox.Text = disp;
    }

    /// <summary>
    /// Example: 3723456 ms gives sec=3723, min=62, hour=1, then min=2 and sec=3, and tenths
    /// 456/100=4, so the result is "01:02:03.4". The tenths are cut off, not rounded.
    /// </summary>
    private string GetAutoRunTimeFormat(long ltime) {
      uint time = (uint)ltime;
      uint sec1 = (time % 1000) / 100;
      uint sec = time / 1000;
      uint min = sec / 60;
      uint hour = min / 60;
      min = min % 60;
      sec = sec % 60;
      string out_str = hour.ToString("D2") + ":" + min.ToString("D2") + ":" + sec.ToString("D2") + "." + sec1.ToString("D1");
      return out_str;
    }

    /// <summary>
    /// Parses from the right. The digits after the last '.' are scaled by how many there are:
    /// "5"→500, "05"→50, "123"→123, "1234"→123. Then up to three colon fields are read. Example:
    /// "1:02:03.4" gives (3600+120+3)*1000+400 = 3723400. Text that is not numeric makes int.Parse
    /// throw.
    /// </summary>
    private long GetAutoRunTimeFromString(string time_str) {
      int pos = time_str.LastIndexOf('.');
      int millisec = 0;
      if (pos >= 0) {
        string millisec_str = time_str.Substring(pos + 1);
        time_str = time_str.Substring(0, pos);
        switch (millisec_str.Length) {
        case 0:
          millisec = 0;
          break;
        case 1:
          millisec = int.Parse(millisec_str) * 100;
          break;
        case 2:
          millisec = int.Parse(millisec_str) * 10;
          break;
        case 3:
          millisec = int.Parse(millisec_str);
          break;
        default:
          millisec = int.Parse(millisec_str.Substring(0, 3));
          break;
        }
      }
      pos = time_str.LastIndexOf(':');
      int sec;
      if (pos >= 0) {
        string sec_str = time_str.Substring(pos + 1);
        time_str = time_str.Substring(0, pos);
        sec = int.Parse(sec_str);
      }
      else {
        // With no colon the whole text is seconds, and it is not capped at 59, so "90" gives
        // 90000.
        sec = int.Parse(time_str);
        return sec * 1000 + millisec;
      }
      pos = time_str.LastIndexOf(':');
      int min;
      if (pos >= 0) {
        string min_str = time_str.Substring(pos + 1);
        time_str = time_str.Substring(0, pos);
        min = int.Parse(min_str);
      }
      else {
        min = int.Parse(time_str);
        return (min * 60 + sec) * 1000 + millisec;
      }
      // Anything before the hour field's last colon is dropped, so "9:1:02:03" reads as hour 1.
      pos = time_str.LastIndexOf(':');
      if (pos >= 0) {
        time_str = time_str.Substring(pos + 1);
      }
      int hour = int.Parse(time_str);
      return ((hour * 3600) + (min * 60) + sec) * 1000 + millisec;
    }
    #endregion オートラン関係のコード

    #region 設定関係

    // 設定ボタンが押された時の処理
    private void OnSetting(object sender, RoutedEventArgs e)
    {
      // The dialog is filled from sound's current gauge points and the list options. On OK, each
      // box is read with TryParse, so text that does not parse gives 0.
      SettingDlg dlg = new SettingDlg();

      // ゲージの表示を変更する
      dlg.SettingDlg_GaugeLevel1.Text = sound.m_SlowVolPointLow.ToString("F1");
      dlg.SettingDlg_GaugeLevel2.Text = sound.m_SlowVolPointHigh.ToString("F1");

      // 値部分の表示を変更する
      dlg.SettingDlg_LevelValue1.Text = sound.m_SlowPointSubstVolLow.ToString();
      dlg.SettingDlg_LevelValue2.Text = (sound.m_SlowPointSubstVolHigh).ToString();
      dlg.SettingDlg_AutoScroll.IsChecked = m_IsQListAutoScroll;
      dlg.SettingDlg_BackRecord.Text = m_QListDispBackRecord.ToString();
      var result = dlg.ShowDialog();
      if (result == true)
      {
        // ダイアログのデータをソースに流し込む
        double fLow, fHigh, SubstLow, SubstHigh;
        double.TryParse(dlg.SettingDlg_GaugeLevel1.Text, out fLow);
        double.TryParse(dlg.SettingDlg_LevelValue1.Text, out SubstLow);
        double.TryParse(dlg.SettingDlg_GaugeLevel2.Text, out fHigh);
        double.TryParse(dlg.SettingDlg_LevelValue2.Text, out SubstHigh);
        sound.SetSettingParam(fLow, SubstLow, fHigh, SubstHigh);

        m_IsQListAutoScroll = dlg.SettingDlg_AutoScroll.IsChecked.Value;
        int.TryParse(dlg.SettingDlg_BackRecord.Text, out m_QListDispBackRecord);
        // A redraw is done only when auto-scroll is on after OK.
        if (m_IsQListAutoScroll) {
          DisplayQSheetView();
        }
      }
    }

    /// <summary>
    /// Collects the format of channels 1–6 into one list, in channel order, for the dialog. The
    /// start values are what is passed by ref for channel 1.
    /// </summary>
    private void OnWaveFormat(object sender, RoutedEventArgs e)
    {
      List<WaveFormatItem> WaveFormatlist = new List<WaveFormatItem>();
      int channels = 2;
      int sample = 44100;
      int bit = 16;
      int align = 4;
      for (int ch = 1; ch <= 6; ch++)
      {
        WaveFormatItem wave_format = new WaveFormatItem();
        sound.GetFormatParameter(ch, ref channels, ref sample, ref bit, ref align);
        wave_format.channels = channels;
        wave_format.sample = sample;
        wave_format.bit = bit;
        wave_format.align = align;
        WaveFormatlist.Add(wave_format);
      }
      WaveFormatDlg dlg = new WaveFormatDlg(WaveFormatlist);
      dlg.ShowDialog();
    }

    #endregion 設定関係

    #region Midi 関数関係

    /// <summary>
    /// Each pair of radio buttons comes from one midi flag and is set to opposite states. On OK,
    /// only the first button of each pair is read back.
    /// </summary>
    private void OnMidiSet(object sender, RoutedEventArgs e) {
      MidiDlg dlg = new MidiDlg();

      dlg.CreateViewList(midi);
      if (midi.m_Assign_SysRealMes) {
        dlg.MidiDlg_FAtoQ.IsChecked = true;
        dlg.MidiDlg_FAtoRun.IsChecked = false;
      }
      else {
        dlg.MidiDlg_FAtoQ.IsChecked = false;
        dlg.MidiDlg_FAtoRun.IsChecked = true;
      }
      if (midi.m_Assign_Stop) {
        dlg.MidiDlg_FCtoStopAll.IsChecked = true;
        dlg.MidiDlg_FCtoStopAuto.IsChecked = false;
      }
      else {
        dlg.MidiDlg_FCtoStopAll.IsChecked = false;
        dlg.MidiDlg_FCtoStopAuto.IsChecked = true;
      }
      if (midi.m_Assign_NoteOn) {
        dlg.MidiDlg_NttoQ.IsChecked = true;
        dlg.MidiDlg_NttoRun.IsChecked = false;
      }
      else {
        dlg.MidiDlg_NttoQ.IsChecked = false;
        dlg.MidiDlg_NttoRun.IsChecked = true;
      }
      if (midi.m_Assign_CCSoundOff) {
        dlg.MidiDlg_CCtoStopAll.IsChecked = true;
        dlg.MidiDlg_CCtoStopAuto.IsChecked = false;
      }
      else {
        dlg.MidiDlg_CCtoStopAll.IsChecked = false;
        dlg.MidiDlg_CCtoStopAuto.IsChecked = true;
      }
      dlg.MidiDlg_Connect.IsChecked = midi.m_IsStartupConnect;

      var result = dlg.ShowDialog();
      if (result == true) {
        // Selections are copied back by position, so the dialog's driver list order must match
        // midi.MidiDeviceList.
        for (int i = 0; i < dlg.MidiDlg_DriverList.Items.Count; i++) {
          MidiListItem item = (MidiListItem)dlg.MidiDlg_DriverList.Items[i];
          midi.MidiDeviceList[i].IsSelected = item.IsSelected;
        }
        midi.m_Assign_SysRealMes = dlg.MidiDlg_FAtoQ.IsChecked.Value;
        midi.m_Assign_Stop = dlg.MidiDlg_FCtoStopAll.IsChecked.Value;
        midi.m_Assign_NoteOn = dlg.MidiDlg_NttoQ.IsChecked.Value;
        midi.m_Assign_CCSoundOff = dlg.MidiDlg_CCtoStopAll.IsChecked.Value;
        midi.m_IsStartupConnect = dlg.MidiDlg_Connect.IsChecked.Value;
        // MIDI is closed after OK in every case and started again only if the dialog's m_IsConnect
        // is set.
        midi.Close();
        if (dlg.m_IsConnect) {
          midi.Start();
        }
      }
    }

    #endregion Midi 関数関係

    /// <summary>
    ///　効果音を鳴らすためのキー操作
    /// </summary>
    private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      // F1–F6 select channels 1–6, and any other key leaves ch at 0 and does nothing. A channel
      // that is already playing is stopped before PlayStartCH, so a second press stops it and
      // plays it again.
      string key = e.Key.ToString();
      int ch = 0;
      if (key == "F1") ch = 1;
      else if (key == "F2") ch = 2;
      else if (key == "F3") ch = 3;
      else if (key == "F4") ch = 4;
      else if (key == "F5") ch = 5;
      else if (key == "F6") ch = 6;

      if (ch > 0)
      {
        if (m_ChStatus[ch].IsPlay) StopCH(ch);
        PlayStartCH(ch);
      }
    }

    #region 各種ダイアログ関係

    private void OnShowVersion(object sender, RoutedEventArgs e)
    {
      VersionInfo dlg = new VersionInfo();
      dlg.ShowDialog();
    }

    private void OnHelp(object sender, RoutedEventArgs e)
    {
      OpenDocument("QMixHelp.pdf");
    }

    private void OnHint(object sender, RoutedEventArgs e)
    {
      OpenDocument("QMixHint.pdf");
    }

    private void OnTutorial(object sender, RoutedEventArgs e) {
      OpenDocument("tutorial.pdf");
    }

    // プログラムのフォルダーにある文書を、関連付けられたアプリケーションで開く
    private static void OpenDocument(string name)
    {
      // The path is built from the program's base directory. UseShellExecute must be true so that
      // the PDF opens in its associated application instead of being run as a program.
      Process.Start(new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, name)) { UseShellExecute = true });
    }

    #endregion 各種ダイアログ関係

    private void OnQSheetMenu(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // A mouse button on the Q sheet is handled as a request to add a new record.
      OnAddNewRecord(sender, e);
    }

    #region メッセージ表示

    /// <summary>
    /// オーディオ装置のエラー表示等に使われるメッセージ表示のためのタイマー制御
    /// </summary>
    private void MessageTimerStart() {
      // Polls sound for messages every 50 ms on the UI thread.
      m_MessageTimer.Interval = TimeSpan.FromMilliseconds(50);
      m_MessageTimer.Tick += MessageTimerTick;
      m_MessageTimer.Start();
    }

    /// <summary>
    /// タイマーイベントで、sound のメッセージをダイアログに表示する。
    /// </summary>
    private void MessageTimerTick(object sender, EventArgs e) {
      // A null message means nothing is pending; any other text replaces the current status text
      // in red.
      string message = sound.GetMessage();
      if (message != null) {
        DispRedMessage(message);
      }
    }

    /// <summary>
    /// 赤色のメッセージで表示する
    /// </summary>
    /// <param name="message"></param>
    public void DispRedMessage(string message) {
      // DispRedMessage and DispMessage write to the same status item, so the most recent call
      // decides both the text and the color.
      System.Windows.Media.Brush brush = new SolidColorBrush(System.Windows.Media.Colors.Red);
      StatusItem1.Content = message;
      StatusItem1.Foreground = brush;
    }

    /// <summary>
    /// 黒色のメッセージで表示する
    /// </summary>
    /// <param name="message"></param>
    public void DispMessage(string message) {
      System.Windows.Media.Brush brush = new SolidColorBrush(System.Windows.Media.Colors.Black);
      StatusItem1.Content = message;
      StatusItem1.Foreground = brush;
    }

    /// <summary>
    /// メッセージのクリア
    /// </summary>
    private void ClearMessage() {
      System.Windows.Media.Brush brush = new SolidColorBrush(System.Windows.Media.Colors.Black);
      StatusItem1.Content = null;
      StatusItem1.Foreground = brush;
      // Besides blanking the status item, this also calls sound.ClearMessage.
      sound.ClearMessage();
    }
    #endregion メッセージ関連

  }
}
