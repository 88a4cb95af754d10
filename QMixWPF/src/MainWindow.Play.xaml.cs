/*
 * Drives the mixer's playback controls: six audio channels (1–6), two group faders (7 and 8) and a
 * BGM channel (0). Button, slider and wheel handlers turn the sender's control name into a channel
 * number. They then call per-channel routines that command `sound`, read the current cue's
 * settings from `source`, keep the play, pause and fade flags in `m_ChStatus`, and recolour the
 * channel's buttons. The Remote* methods run the same routines through `Dispatcher.Invoke`, so
 * callers on other threads reach the UI thread. Stopping reopens the wave and restores fader
 * position and output routing, so a stopped channel is ready to play again.
 */
using NAudio.Wave;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace QMixWPF
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        //--------------------------------------------------------------------------------
        //ゲージ変更
        //--------------------------------------------------------------------------------
        private void ChGauge(object sender, RoutedPropertyChangedEventArgs<double> e)
        {         
            // ch stays 0 for the master, group and cross sliders, so only channel sliders reach
            // sound.Volume at the end; the others change a shared level instead.
            int ch = 0;
            if (((Slider)sender).Name == "Ch1Gauge") {
                ch = 1;                
                Ch1DispGauge.Text = e.NewValue.ToString("F1");                
            } else if (((Slider)sender).Name == "Ch2Gauge") {
                ch = 2;                
                Ch2DispGauge.Text = e.NewValue.ToString("F1");                
            } else if (((Slider)sender).Name == "Ch3Gauge") {
                ch = 3;                
                Ch3DispGauge.Text = e.NewValue.ToString("F1");                
            } else if (((Slider)sender).Name == "Ch4Gauge") {
                ch = 4;                
                Ch4DispGauge.Text = e.NewValue.ToString("F1");                
            } else if (((Slider)sender).Name == "Ch5Gauge") {
                ch = 5;                
                Ch5DispGauge.Text = e.NewValue.ToString("F1");                
            } else if (((Slider)sender).Name == "Ch6Gauge") {
                ch = 6;                
                Ch6DispGauge.Text = e.NewValue.ToString("F1");                
            } else if (((Slider)sender).Name == "MGauge") {
                // Master, group and cross levels are stored as fields on sound and then applied
                // through SetAllVolume; they do not touch any channel's text display.
                sound.m_MasterVolume = e.NewValue;
                sound.SetAllVolume(); //マスターを、セット
            } else if (((Slider)sender).Name == "G1Gauge") {
                // The group sliders write slots 1 and 2 of m_GroupVolume, matching G1 and G2; slot
                // 0 is never written here.
                sound.m_GroupVolume[1] = e.NewValue;
                sound.SetAllVolume(); //グループ１を、セット
            } else if (((Slider)sender).Name == "G2Gauge") {
                sound.m_GroupVolume[2] = e.NewValue;
                sound.SetAllVolume(); //グループ２を、セット
            } else if (((Slider)sender).Name == "XYGauge") {
                sound.m_CrossVolume = e.NewValue;
                sound.SetAllVolume(); //クロス：XYを、セット
            }            
            // Only Ch1Gauge–Ch6Gauge leave ch above 0, so each channel slider ends up calling
            // sound.Volume with its new value.
            if (ch > 0) {
                sound.Volume(ch, e.NewValue);
            }
        }

        //--------------------------------------------------------------------------------
        //ゲージドラッグ開始、スロープレイ中ならキャンセルしてフェーダー手動に
        //--------------------------------------------------------------------------------
        private void OnChGaugeThumbDrag(object sender, DragStartedEventArgs e)
        {            
            // The numbering here adds G1Gauge as 7 and G2Gauge as 8, the same group numbers used
            // by FadeOut, AllTimerStop and PreSetSelGroup; MGauge and XYGauge stay 0, so grabbing
            // them stops no fade.
            int ch = 0;
            if (((Slider)sender).Name == "Ch1Gauge") {
                ch = 1;
            } else if (((Slider)sender).Name == "Ch2Gauge") {
                ch = 2;
            } else if (((Slider)sender).Name == "Ch3Gauge") {
                ch = 3;
            } else if (((Slider)sender).Name == "Ch4Gauge") {
                ch = 4;
            } else if (((Slider)sender).Name == "Ch5Gauge") {
                ch = 5;
            } else if (((Slider)sender).Name == "Ch6Gauge") {
                ch = 6;
            } else if (((Slider)sender).Name == "G1Gauge") {
                ch = 7;
            } else if (((Slider)sender).Name == "G2Gauge") {
                ch = 8;
            }            
            if (ch > 0) {
                // Grabbing a channel or group fader cancels any running fade, so the slide and the fade
                // timer do not both move the same fader.
                sound.FadingStop(ch);
            }
        }



        //--------------------------------------------------------------------------------
        //音量を設定する（観客席）
        //--------------------------------------------------------------------------------
        public void SetVolume(double v)
        {
            // Sends the level straight to channel 0, the index AllStop treats as BGM, without
            // moving any slider or display text.
            sound.Volume(0, v);

        }


        //--------------------------------------------------------------------------------
        //指定したChのボリュームを変更
        //--------------------------------------------------------------------------------
        private void ChMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The event is marked handled before dispatch, so a wheel over a channel area does not
            // keep bubbling to handlers further up the tree; a Grid with any other name swallows
            // the wheel and changes nothing.
            e.Handled = true;
            if (((Grid)sender).Name == "Ch1Area") {
                Ch1MouseWheel(sender, e);
            } else if (((Grid)sender).Name == "Ch2Area") {
                Ch2MouseWheel(sender, e);
            } else  if (((Grid)sender).Name == "Ch3Area") {
                Ch3MouseWheel(sender, e);
            } else  if (((Grid)sender).Name == "Ch4Area") {
                Ch4MouseWheel(sender, e);
            } else if (((Grid)sender).Name == "Ch5Area") {
                Ch5MouseWheel(sender, e);
            } else if (((Grid)sender).Name == "Ch6Area") {
                Ch6MouseWheel(sender, e);
            }
        }

        /// <summary>
        /// Applies one wheel step to every channel whose select toggle is checked, so several
        /// selected channels move together by the same amount; the event is marked handled only if
        /// at least one channel is selected.
        /// </summary>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {            
            if(Ch1Select.IsChecked.Value){
                e.Handled = true;
                Ch1MouseWheel(sender, e);
            }
            if(Ch2Select.IsChecked.Value){
                e.Handled = true;
                Ch2MouseWheel(sender, e);
            }
            if(Ch3Select.IsChecked.Value){
                e.Handled = true;
                Ch3MouseWheel(sender, e);
            }
            if(Ch4Select.IsChecked.Value){
                e.Handled = true;
                Ch4MouseWheel(sender, e);
            }
            if(Ch5Select.IsChecked.Value){
                e.Handled = true;
                Ch5MouseWheel(sender, e);
            }
            if(Ch6Select.IsChecked.Value){
                e.Handled = true;
                Ch6MouseWheel(sender, e);
            }
        }

        /// <summary>
        /// Adds the wheel delta to Ch1Gauge, clamps to min_gauge..max_gauge, then shows and sets
        /// the result; ChMouseWheel and OnMouseWheel both come here.
        /// </summary>
        private void Ch1MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A standard wheel notch reports a Delta of 120, so one notch moves the gauge by 120 /
            // 1200.0 = 0.1, the same step the F1 display shows; for example 5.0 with one notch
            // toward the user (-120) gives 4.9.
            int level = e.Delta;
            double val = Ch1Gauge.Value + (level / 1200.0);
            // Clamping here keeps the text display within range too, because the text is written
            // from val, not read back from the slider.
            if (val > max_gauge)
                val = max_gauge;
            else if (val < min_gauge)
                val = min_gauge;
            Ch1DispGauge.Text = val.ToString("F1");
            Ch1Gauge.Value = val;
        }

        /// <summary>
        /// Same 0.1-per-notch step and min_gauge..max_gauge clamp as Ch1MouseWheel, applied to
        /// channel 2.
        /// </summary>
        private void Ch2MouseWheel(object sender, MouseWheelEventArgs e)
        {
            int level = e.Delta;
            double val = Ch2Gauge.Value + (level / 1200.0);
            if (val > max_gauge)
                val = max_gauge;
            else if (val < min_gauge)
                val = min_gauge;
            Ch2DispGauge.Text = val.ToString("F1");
            Ch2Gauge.Value = val;
        }

        /// <summary>
        /// Same step and clamp as Ch1MouseWheel, applied to channel 3.
        /// </summary>
        private void Ch3MouseWheel(object sender, MouseWheelEventArgs e)
        {
            int level = e.Delta;
            double val = Ch3Gauge.Value + (level / 1200.0);
            if (val > max_gauge)
                val = max_gauge;
            else if (val < min_gauge)
                val = min_gauge;
            Ch3DispGauge.Text = val.ToString("F1");
            Ch3Gauge.Value = val;
        }

        /// <summary>
        /// Same step and clamp as Ch1MouseWheel, applied to channel 4.
        /// </summary>
        private void Ch4MouseWheel(object sender, MouseWheelEventArgs e)
        {
            int level = e.Delta;
            double val = Ch4Gauge.Value + (level / 1200.0);
            if (val > max_gauge)
                val = max_gauge;
            else if (val < min_gauge)
                val = min_gauge;
            Ch4DispGauge.Text = val.ToString("F1");
            Ch4Gauge.Value = val;
        }

        /// <summary>
        /// Same step and clamp as Ch1MouseWheel, applied to channel 5.
        /// </summary>
        private void Ch5MouseWheel(object sender, MouseWheelEventArgs e)
        {
            int level = e.Delta;
            double val = Ch5Gauge.Value + (level / 1200.0);
            if (val > max_gauge)
                val = max_gauge;
            else if (val < min_gauge)
                val = min_gauge;
            Ch5DispGauge.Text = val.ToString("F1");
            Ch5Gauge.Value = val;
        }


        /// <summary>
        /// Same step and clamp as Ch1MouseWheel, applied to channel 6.
        /// </summary>
        private void Ch6MouseWheel(object sender, MouseWheelEventArgs e)
        {
            int level = e.Delta;
            double val = Ch6Gauge.Value + (level / 1200.0);
            if (val > max_gauge)
                val = max_gauge;
            else if (val < min_gauge)
                val = min_gauge;
            Ch6DispGauge.Text = val.ToString("F1");
            Ch6Gauge.Value = val;
        }

        //--------------------------------------------------------------------------------
        //強制Start
        //--------------------------------------------------------------------------------
        private void ForceStart(int ch)
        {
            //フェード中はスルーする
            if (m_ChStatus[ch].IsFadeIn || m_ChStatus[ch].IsFadeOut) {
                // A channel in the middle of a fade-in or fade-out ignores the forced start
                // entirely, so the fade is left to finish.
                return;
            }
            // For an open channel whose cue is not a Fup, Up, Down or Cont cue, StopCH closes,
            // reopens and resets it first. PlayStartCH then sees IsPlay false and starts from the
            // beginning. For those four cue types the running audio is kept, and PlayStartCH only
            // reapplies the fader move.
            if (m_ChStatus[ch].IsOpen) {
                if (!source.IsFupQ(ch) && !source.IsUpQ(ch) && !source.IsDownQ(ch) && !source.IsContQ(ch)) {
                    StopCH(ch);
                }
            }

            PlayStartCH(ch);

        }

        //--------------------------------------------------------------------------------
        //Playボタン
        //--------------------------------------------------------------------------------
        private void PlayStart(object sender, RoutedEventArgs e)
        {
            // Maps the Play button's name to a channel; any other name leaves ch at 0 and nothing
            // starts.
            int ch = 0;
            if (((Button)sender).Name == "Ch1Play") {
                ch = 1;
            } else if (((Button)sender).Name == "Ch2Play") {
                ch = 2;
            } else if (((Button)sender).Name == "Ch3Play") {
                ch = 3;
            } else if (((Button)sender).Name == "Ch4Play") {
                ch = 4;
            } else if (((Button)sender).Name == "Ch5Play") {
                ch = 5;
            } else if (((Button)sender).Name == "Ch6Play") {
                ch = 6;
            }
            if (ch > 0) {
                PlayStartCH(ch);

            }
        }

        public void RemotePlayStartCH(int ch)
        {
            // Dispatcher.Invoke is synchronous: the calling thread waits until PlayStartCH has run
            // on the window's UI thread.
            TimerPlayStartCH d = new TimerPlayStartCH(PlayStartCH);
            //Userを操作してPlayStartCH()を後で呼ばせる（他のスレッドからUI操作できるように）
            Dispatcher.Invoke(d, ch);
        }


        /// <summary>
        /// Starts, resumes or re-cues channel ch; afterwards the channel is marked playing and not
        /// paused, whichever path was taken.
        /// </summary>
        public void PlayStartCH(int ch)
        {
            //まだ開かれていないようだったら開く
            if (!m_ChStatus[ch].IsOpen) {
                // Opening may fail; the second IsOpen check returns with no state or button change
                // in that case.
                WaveOpen(ch);
            }
            if (!m_ChStatus[ch].IsOpen) {
                return;
            }

            //再生状態（開始）
            if (!m_ChStatus[ch].IsPlay) {
                // Only a channel that is not yet playing gets sound.Play, a possible fade-in and
                // the progress display. A paused channel still has IsPlay set (PauseCH requires
                // it), so it skips this block and is resumed below.
                sound.Play(ch);
                //フェードイン？
                double t = source.GetFInTime(ch);
                // A fade-in time above 0 starts a fade from the cue's initial fader level.
                // IsFadeIn ends as StartFadeIn's return value, not the true set just before.
                if (t > 0) {
                    m_ChStatus[ch].IsFadeIn = true;
                    double ifl = source.GetInitFaderLevel(ch);
                    m_ChStatus[ch].IsFadeIn = sound.StartFadeIn(ch, t, ifl);
                }               
                //演奏時間のディスプレイの更新を開始する              
                BeginProgressSlider(ch);
                // For the BGM channel the playing file name is shown; StopCH clears that message
                // again.
                if (m_ChStatus[ch].IsBGM) {                    
                    DispMessageBGMPlayingFileName(m_PlayingBGMFileName);
                }
            }
            //再生状態（レジューム）
            if (m_ChStatus[ch].IsPause) {
                // Resumes from the pause position rather than restarting.
                sound.ReStart(ch);
            }


            // Runs on every call, whether the channel just started, resumed or was already
            // playing. This is how ForceStart reapplies a Fup cue's fade-in, or an Up/Down cue's
            // jump to the initial fader level, to audio that keeps running.
            if (source.IsFupQ(ch)) {
                //フェードイン？
                double ifl = source.GetInitFaderLevel(ch);
                double t = source.GetFInTime(ch);
                m_ChStatus[ch].IsFadeIn = sound.StartFadeIn(ch, t, ifl);
            } else if (source.IsUpQ(ch) || source.IsDownQ(ch)) {
                double ifl = source.GetInitFaderLevel(ch);
                SetChFader(ch, ifl);
            }

            // Play turns red and Pause returns to gray, clearing the gold that PauseCH sets.
            m_ChStatus[ch].IsPlay = true;
            m_ChStatus[ch].IsPause = false;
            //ボタンの表示を変える           
            switch (ch) {
                case 1:
                    Ch1PlayBack.Background = Brushes.Red;
                    Ch1PauseBack.Background = default_gray_brush;
                    break;
                case 2:
                    Ch2PlayBack.Background = Brushes.Red;
                    Ch2PauseBack.Background = default_gray_brush;
                    break;
                case 3:
                    Ch3PlayBack.Background = Brushes.Red;
                    Ch3PauseBack.Background = default_gray_brush;
                    break;
                case 4:
                    Ch4PlayBack.Background = Brushes.Red;
                    Ch4PauseBack.Background = default_gray_brush;
                    break;
                case 5:
                    Ch5PlayBack.Background = Brushes.Red;
                    Ch5PauseBack.Background = default_gray_brush;
                    break;
                case 6:
                    Ch6PlayBack.Background = Brushes.Red;
                    Ch6PauseBack.Background = default_gray_brush;
                    break;
            }

        }

        //--------------------------------------------------------------------------------
        //Fupで再生中に、クロス・マストグランａストップインできる
        //--------------------------------------------------------------------------------
        private void StartFupGR(int ch)
        {
            // Same fader step as the tail of PlayStartCH, for a channel already playing, but
            // without touching play or pause state or the buttons; cues that are not Fup, Up or
            // Down do nothing.
            double ifl = source.GetInitFaderLevel(ch);
            double t = source.GetFInTime(ch);
            if (source.IsFupQ(ch)) {
                m_ChStatus[ch].IsFadeIn = sound.StartFadeIn(ch, t, ifl);
            } else if (source.IsUpQ(ch) || source.IsDownQ(ch)) {
                SetChFader(ch, ifl);
            }
        }


        //--------------------------------------------------------------------------------
        //キー押しによるPの処理をする関数
        //--------------------------------------------------------------------------------
        private void Pause(object sender, RoutedEventArgs e)
        {
            // Maps the Pause button's name to a channel; unknown names do nothing.
            int ch = 0;
            if (((Button)sender).Name == "Ch1Pause") {
                ch = 1;
            } else if (((Button)sender).Name == "Ch2Pause") {
                ch = 2;
            } else if (((Button)sender).Name == "Ch3Pause") {
                ch = 3;
            } else if (((Button)sender).Name == "Ch4Pause") {
                ch = 4;
            } else if (((Button)sender).Name == "Ch5Pause") {
                ch = 5;
            } else if (((Button)sender).Name == "Ch6Pause") {
                ch = 6;
            }
            if (ch > 0) {
                PauseCH(ch);
            }
        }


        /// <summary>
        /// Pauses a playing channel and marks its Pause button gold; the Play button stays red, and
        /// the next PlayStartCH resumes the channel.
        /// </summary>
        private void PauseCH(int ch)
        {
            //再生中でなければスルー
            if (!m_ChStatus[ch].IsPlay) {
                // A channel that is not playing is left alone, so IsPause can only become true
                // while IsPlay is true.
                return;
            }
            sound.Pause(ch);
            m_ChStatus[ch].IsPause = true;
            switch (ch) {
                case 1:
                    Ch1PauseBack.Background = Brushes.Gold;
                    break;
                case 2:
                    Ch2PauseBack.Background = Brushes.Gold;
                    break;
                case 3:
                    Ch3PauseBack.Background = Brushes.Gold;
                    break;
                case 4:
                    Ch4PauseBack.Background = Brushes.Gold;
                    break;
                case 5:
                    Ch5PauseBack.Background = Brushes.Gold;
                    break;
                case 6:
                    Ch6PauseBack.Background = Brushes.Gold;
                    break;
            }
        }

        //--------------------------------------------------------------------------------
        //Stopボタン
        //--------------------------------------------------------------------------------
        private void Stop(object sender, RoutedEventArgs e)
        {
            // Maps the Stop button's name to a channel; unknown names do nothing.
            int ch = 0;
            if (((Button)sender).Name == "Ch1Stop") {
                ch = 1;
            } else if (((Button)sender).Name == "Ch2Stop") {
                ch = 2;
            } else if (((Button)sender).Name == "Ch3Stop") {
                ch = 3;
            } else if (((Button)sender).Name == "Ch4Stop") {
                ch = 4;
            } else if (((Button)sender).Name == "Ch5Stop") {
                ch = 5;
            } else if (((Button)sender).Name == "Ch6Stop") {
                ch = 6;
            }
            if (ch > 0) {
                StopCH(ch);
            }
        }


        public void RemoteStopCH(int ch)
        {
            // Like RemotePlayStartCH, the caller blocks until StopCH has run on the UI thread.
            TimerStopCH d = new TimerStopCH(StopCH);
            //Userを操作してStopCH()を後で呼ばせる（他のスレッドからUI操作できるように）
            Dispatcher.Invoke(d, ch);
        }

        //
        //指定チャンネルをストップする
        //
        public void StopCH(int ch)
        {
            // Channel 0 is handed to the BGM list dialog and returns before any m_ChStatus or
            // button work.
            if (ch == 0) {
                m_BGMListDlg.BGMStop();
                return;
            }
            //Ｑシートへの表示を消す
            if (m_ChStatus[ch].IsBGM) {
                ClearMessage();
            } 
            // The wave is closed before the flags are cleared and reopened after, so the next play
            // starts from the beginning of the file.
            WaveClose(ch);

            // Both flags are cleared, so a paused channel also ends up fully stopped.
            m_ChStatus[ch].IsPlay = false;
            m_ChStatus[ch].IsPause = false;
            // The progress display timer stops here, matching BeginProgressSlider in PlayStartCH.
            ProgressTimerStop(ch);
            switch (ch) {
                case 1:
                    Ch1PlayBack.Background = default_gray_brush;
                    Ch1PauseBack.Background = default_gray_brush;
                    break;
                case 2:
                    Ch2PlayBack.Background = default_gray_brush;
                    Ch2PauseBack.Background = default_gray_brush;
                    break;
                case 3:
                    Ch3PlayBack.Background = default_gray_brush;
                    Ch3PauseBack.Background = default_gray_brush;
                    break;
                case 4:
                    Ch4PlayBack.Background = default_gray_brush;
                    Ch4PauseBack.Background = default_gray_brush;
                    break;
                case 5:
                    Ch5PlayBack.Background = default_gray_brush;
                    Ch5PauseBack.Background = default_gray_brush;
                    break;
                case 6:
                    Ch6PlayBack.Background = default_gray_brush;
                    Ch6PauseBack.Background = default_gray_brush;
                    break;
            }
            
            //STOPしたらまた開始し、ポジションを戻す           
            WaveOpen(ch);
            // The fader goes back to its start position even if a fade was in progress.
            StandByFader(ch); //開始時のフェーダーポジションへ戻す
            //スタートボタン選択時の初期行の場所へ戻す
            if (ch <= 6) {
                // Output routing is re-read from the cue only for channels 1–6 here; groups 7 and
                // 8 are handled by PreSetAllSelGroup.
                PreSetSelGroup(ch);
            }                       
        }

        //--------------------------------------------------------------------------------
        //All Stop（Macro Stop）の処理
        //--------------------------------------------------------------------------------
        private void OnStopAll(object sender, RoutedEventArgs e)
        {
            // The button handler and RemoteOnStopAll both reach the same public OnStopAll.
            OnStopAll();
        }


        public void RemoteOnStopAll()
        {
            // Runs OnStopAll on the UI thread; the caller waits until it finishes.
            TimerOnStopAll d = new TimerOnStopAll(OnStopAll);
            Dispatcher.Invoke(d);
        }
        /// <summary>
        /// Stops everything, resets m_NowOnAirQ to 0 and rebuilds the Q sheet view so no cue is
        /// shown as on air.
        /// </summary>
        public void OnStopAll()
        {
            AllStop();
            m_NowOnAirQ = 0;
            CreateQSheetView(); //Qシートの表示を無効化するため、再表示
        }

        //--------------------------------------------------------------------------------
        //All Stop
        //--------------------------------------------------------------------------------
        private void AllStop()
        {            
            // Timers for channels and groups 1–8 are stopped first, so no fade or progress tick
            // fires while the channels are being stopped.
            AllTimerStop();
            // Loops 0 through 6, so the BGM channel is stopped through the dialog as well; groups
            // 7 and 8 only have their timers stopped.
            for (int i = 0; i <= 6; i++) { //0はBGM
                StopCH(i);
            }
        }

        //--------------------------------------------------------------------------------
        //フェードアウトボタン
        //--------------------------------------------------------------------------------
        private void Fout(object sender, RoutedEventArgs e)
        {
            // Maps the fade-out button's name to a channel 1–6; group fade-outs need a direct
            // FadeOut(7) or FadeOut(8).
            int ch = 0;
            if (((Button)sender).Name == "Ch1FOut") {
                ch = 1;
            } else if (((Button)sender).Name == "Ch2FOut") {
                ch = 2;
            } else if (((Button)sender).Name == "Ch3FOut") {
                ch = 3;
            } else if (((Button)sender).Name == "Ch4FOut") {
                ch = 4;
            } else if (((Button)sender).Name == "Ch5FOut") {
                ch = 5;
            } else if (((Button)sender).Name == "Ch6FOut") {
                ch = 6;
            }
            if (ch > 0) {
                FadeOut(ch);
            }
        }

        /// <summary>
        /// Starts a fade-out on a playing, unpaused channel, or on a group fader, toward 0 or
        /// toward the cue's initial level.
        /// </summary>
        public void FadeOut(int ch)
        {
            //再生中(グループ 7,8 は常に)でポーズ中でないなら実行
            if ((ch > 6 || m_ChStatus[ch].IsPlay) && !m_ChStatus[ch].IsPause) {
                // Any fade already running on the channel is stopped first, so only the new fade
                // moves the fader.
                sound.FadingStop(ch);
                double t = source.GetFOutTime(ch);
                double fdl = 0;
                // A Fdown cue fades to its initial fader level instead of silence. For example, an
                // initial level of 3 stops the fade at 3, while any other cue fades to 0.
                if (source.IsFdownQ(ch)) {
                    fdl = source.GetInitFaderLevel(ch);
                }
                m_ChStatus[ch].IsFadeOut = sound.StartFadeOut(ch, t, fdl);
            }
        }

        //--------------------------------------------------------------------------------
        //全チャンネルのタイマーをストップする（オンエアタイマーはストップしない）
        //--------------------------------------------------------------------------------
        private void AllTimerStop()
        {
            // Covers channels 1–6 and groups 7–8 but not channel 0, whose timers are not touched
            // here.
            for (int i = 1; i <= 8; i++) {
                sound.TimerStop(i);
                ProgressTimerStop(i);
            }
        }

        //--------------------------------------------------------------------------------
        //次のキューを読み込む
        //--------------------------------------------------------------------------------
        private void Next(object sender, RoutedEventArgs e)
        {
            // Next advances only the pressed channel's cue index, but then readies all eight
            // channels and redraws the record display and Q sheet.
            int ch = 0;
            if (((Button)sender).Name == "Ch1Next") {
                ch = 1;
            } else if (((Button)sender).Name == "Ch2Next") {
                ch = 2;
            } else if (((Button)sender).Name == "Ch3Next") {
                ch = 3;
            } else if (((Button)sender).Name == "Ch4Next") {
                ch = 4;
            } else if (((Button)sender).Name == "Ch5Next") {
                ch = 5;
            } else if (((Button)sender).Name == "Ch6Next") {
                ch = 6;
            }
            // SearchNextQ runs after the index moves, and StandByAllNext after that, so every
            // channel is readied for the newly found cue.
            if (ch > 0) {
                source.FindNextIndex(ch);
                SearchNextQ();
                StandByAllNext(); //次行の処理をして、再生待機中にする
                InitializeRecordDisp(false);
                CreateQSheetView();
            }
        }

        public void RemoteFindNextChIndex(int ch)
        {
            // Runs FindNextChIndex on the UI thread and blocks the caller until it is done.
            TimerFindNextChIndex d = new TimerFindNextChIndex(FindNextChIndex);            
            Dispatcher.Invoke(d, ch);
        }
        /// <summary>
        /// Single-channel version of Next: advances, shows and readies only channel ch, without
        /// rebuilding the Q sheet view.
        /// </summary>
        public void FindNextChIndex(int ch)
        {
            source.FindNextIndex(ch);
            DispRecord(ch);
            StandByNext(ch);
        }


        //--------------------------------------------------------------------------------
        //チャンネル全部（１～８）をNextの待機状態にする
        //--------------------------------------------------------------------------------
        private void StandByAllNext()
        {
            // Covers groups 7 and 8 too, so their faders are reset; StandByNext opens no wave for
            // them.
            for (int ch = 1; ch <= 8; ch++) {
                StandByNext(ch);
            }
        }

        //--------------------------------------------------------------------------------
        //Nextの時の待機
        //--------------------------------------------------------------------------------
        private void StandByNext(int ch)
        {
            // Only channels 1–6 have audio; a channel that is playing keeps its current wave
            // instead of being reopened.
            if (ch <= 6) {//７，８は波形無し
                if (!m_ChStatus[ch].IsPlay) {
                    WaveOpen(ch);
                }
            }
            // The fader is reset for every channel, including one that is still playing.
            StandByFader(ch);
        }

        //--------------------------------------------------------------------------------
        //再生ボタンの状態適用の初期化
        //--------------------------------------------------------------------------------
        private void PreSetAllSelGroup()
        {
            // Applies the cue's output routing to all six channels and both groups.
            for (int i = 1; i <= 8; i++) {
                PreSetSelGroup(i);
            }

        }


        //--------------------------------------------------------------------------------
        //再生ボタンの状態適用の初期化
        //--------------------------------------------------------------------------------
        private void PreSetSelGroup(int ch)
        {
            //先頭行に飛ぶ機能を選んでいない場合は初期化を行わない
            if (!source.IsSetSelGroup(ch)) {
                // Without a group selection on the cue, the channel keeps its current routing
                // unchanged.
                return;
            }
            // gr is a bit mask tested against the Const.GR_* flags below; any combination of bits
            // may be set.
            uint gr = source.GetSelGroup(ch);
            // All output boxes for the channel are cleared first, so only the bits in gr end up
            // checked.
            switch (ch) {
                case 1:
                    Ch1OutputG1.IsChecked = false;
                    Ch1OutputG2.IsChecked = false;
                    Ch1OutputX.IsChecked = false;
                    Ch1OutputY.IsChecked = false;
                    Ch1OutputM.IsChecked = false;
                    break;
                case 2:
                    Ch2OutputG1.IsChecked = false;
                    Ch2OutputG2.IsChecked = false;
                    Ch2OutputX.IsChecked = false;
                    Ch2OutputY.IsChecked = false;
                    Ch2OutputM.IsChecked = false;
                    break;
                case 3:
                    Ch3OutputG1.IsChecked = false;
                    Ch3OutputG2.IsChecked = false;
                    Ch3OutputX.IsChecked = false;
                    Ch3OutputY.IsChecked = false;
                    Ch3OutputM.IsChecked = false;
                    break;
                case 4:
                    Ch4OutputG1.IsChecked = false;
                    Ch4OutputG2.IsChecked = false;
                    Ch4OutputX.IsChecked = false;
                    Ch4OutputY.IsChecked = false;
                    Ch4OutputM.IsChecked = false;
                    break;
                case 5:
                    Ch5OutputG1.IsChecked = false;
                    Ch5OutputG2.IsChecked = false;
                    Ch5OutputX.IsChecked = false;
                    Ch5OutputY.IsChecked = false;
                    Ch5OutputM.IsChecked = false;
                    break;
                case 6:
                    Ch6OutputG1.IsChecked = false;
                    Ch6OutputG2.IsChecked = false;
                    Ch6OutputX.IsChecked = false;
                    Ch6OutputY.IsChecked = false;
                    Ch6OutputM.IsChecked = false;
                    break;
                case 7:
                    G1OutputG1.IsChecked = false;
                    G1OutputX.IsChecked = false;
                    G1OutputY.IsChecked = false;
                    G1OutputM.IsChecked = false;
                    break;
                case 8:
                    G2OutputG2.IsChecked = false;
                    G2OutputX.IsChecked = false;
                    G2OutputY.IsChecked = false;
                    G2OutputM.IsChecked = false;
                    break;
            }

            // Channels use their own index in the member arrays. Groups 7 and 8 use ch - 6, that
            // is slots 1 and 2 of the group arrays, and also have their m_Output flag reset.
            if (ch <= 6) {
                sound.m_MemberGroup[ch] = 0;
                sound.m_MemberCross[ch] = 0;
                sound.m_MemberMasterCH[ch] = false;
            } else {
                sound.m_MemberMaster[ch - 6] = false;
                sound.m_MemberCrossGroup[ch - 6] = 0;
                sound.m_Output[ch - 6] = false;
            }
            
            // GR_M checks the master output for any of the eight. For example, gr with GR_M and
            // GR_X set leaves M and X checked and G1, G2 and Y cleared.
            if ((gr & Const.GR_M) > 0) {
                switch (ch) {
                    case 1:
                        Ch1OutputM.IsChecked = true;
                        break;
                    case 2:
                        Ch2OutputM.IsChecked = true;
                        break;
                    case 3:
                        Ch3OutputM.IsChecked = true;
                        break;
                    case 4:
                        Ch4OutputM.IsChecked = true;
                        break;
                    case 5:
                        Ch5OutputM.IsChecked = true;
                        break;
                    case 6:
                        Ch6OutputM.IsChecked = true;
                        break;
                    case 7:
                        G1OutputM.IsChecked = true;
                        break;
                    case 8:
                        G2OutputM.IsChecked = true;
                        break;
                }
            }
            // G1 and G2 membership applies to channels 1–6 only; groups have no such box, so these
            // bits are ignored for 7 and 8.
            if ((gr & Const.GR_G1) > 0) {
                switch (ch) {
                    case 1:
                        Ch1OutputG1.IsChecked = true;
                        break;
                    case 2:
                        Ch2OutputG1.IsChecked = true;
                        break;
                    case 3:
                        Ch3OutputG1.IsChecked = true;
                        break;
                    case 4:
                        Ch4OutputG1.IsChecked = true;
                        break;
                    case 5:
                        Ch5OutputG1.IsChecked = true;
                        break;
                    case 6:
                        Ch6OutputG1.IsChecked = true;
                        break;
                }
            }
            if ((gr & Const.GR_G2) > 0) {
                switch (ch) {
                    case 1:
                        Ch1OutputG2.IsChecked = true;
                        break;
                    case 2:
                        Ch2OutputG2.IsChecked = true;
                        break;
                    case 3:
                        Ch3OutputG2.IsChecked = true;
                        break;
                    case 4:
                        Ch4OutputG2.IsChecked = true;
                        break;
                    case 5:
                        Ch5OutputG2.IsChecked = true;
                        break;
                    case 6:
                        Ch6OutputG2.IsChecked = true;
                        break;
                }
            }
            // Cross X and Y apply to channels and groups alike.
            if ((gr & Const.GR_X) > 0) {
                switch (ch) {
                    case 1:
                        Ch1OutputX.IsChecked = true;
                        break;
                    case 2:
                        Ch2OutputX.IsChecked = true;
                        break;
                    case 3:
                        Ch3OutputX.IsChecked = true;
                        break;
                    case 4:
                        Ch4OutputX.IsChecked = true;
                        break;
                    case 5:
                        Ch5OutputX.IsChecked = true;
                        break;
                    case 6:
                        Ch6OutputX.IsChecked = true;
                        break;
                    case 7:
                        G1OutputX.IsChecked = true;
                        break;
                    case 8:
                        G2OutputX.IsChecked = true;
                        break;
                }
            }
            if ((gr & Const.GR_Y) > 0) {
                switch (ch) {
                    case 1:
                        Ch1OutputY.IsChecked = true;
                        break;
                    case 2:
                        Ch2OutputY.IsChecked = true;
                        break;
                    case 3:
                        Ch3OutputY.IsChecked = true;
                        break;
                    case 4:
                        Ch4OutputY.IsChecked = true;
                        break;
                    case 5:
                        Ch5OutputY.IsChecked = true;
                        break;
                    case 6:
                        Ch6OutputY.IsChecked = true;
                        break;
                    case 7:
                        G1OutputY.IsChecked = true;
                        break;
                    case 8:
                        G2OutputY.IsChecked = true;
                        break;
                }
            }

            // GR_ON only matters for groups: it checks the group's own output box (G1OutputG1 or
            // G2OutputG2); channels 1–6 ignore it.
            if ((gr & Const.GR_ON) > 0) {
                switch (ch) {
                    case 7:
                        G1OutputG1.IsChecked = true;
                        break;
                    case 8:
                        G2OutputG2.IsChecked = true;
                        break;
                }
            }
        }


        //--------------------------------------------------------------------------------
        //ファイル新規ファイルオープン
        //--------------------------------------------------------------------------------
        private void OnFileNew(object sender, RoutedEventArgs e)
        {
            //Ｑシートへの表示を消す
            ClearMessage();
            // Audio is closed before the save prompt, so it is closed whatever the answer.
            AllWaveClose();
            // Only a changed Q sheet prompts; answering No discards the changes.
            if (m_IsQSheetDirty) {
                if (MessageYesNo("Ｑシートが変更されています。保存しますか？", "保存確認")) {
                    FileSave();
                }
            }
            // The old sheet is cleared and a new one created; the file name and m_QList are reset
            // to null before the view is redrawn.
            source.ClearAllQSheet();
            source.CreateQSheet();
            source.m_QSheetFileName = null;
            m_QList = null;
            DisplayQSheetView();
            ClearRecordDisp();
            // Faders return to their initial state last, after the record display has been
            // cleared.
            InitializeChFader();
        }
    }
}
