/*
 * Handles the Q list side of the main window: selecting, calling and firing Qs across channels 1
 * to 6 and the two group slots 7 and 8, routing each strip's output, and editing a record.
 * SearchNextQ is the hub. After any change to source's position, it flags every sequential channel
 * whose current Q is the lowest positive one and stores that Q in m_CurrentReadyQ. OnQStart then
 * fires that Q, and the call and modify handlers reposition from it. The Remote* methods run the
 * same actions through the window's dispatcher. The output toggles write sound's member tables and
 * recompute volumes, while a dispatcher timer redraws the level meter.
 */
namespace QMixWPF
{
    using Microsoft.WindowsAPICodePack.Dialogs;
    using NAudio.Wave;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Xceed.Wpf.AvalonDock.Layout;

    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Blanks the eight text fields of one channel's record row and resets its File and QNo
        /// backgrounds to white. Each of channels 1 to 6 has its own controls. Zero or a negative
        /// value returns at once, and a value above 6 matches no case and changes nothing.
        /// </summary>
        private void ClearRecord(int ch)
        {
            if (ch <= 0)
                return;

            switch(ch)
            {
                case 1:
                    CH1QNo.Text="";
                    CH1Title.Text="";
                    CH1File.Text="";
                    CH1Description.Text="";
                    CH1Preset.Text="";
                    CH1Pan.Text="";
                    CH1Fin.Text="";
                    CH1Fout.Text="";
                    CH1File.Background=Brushes.White;
                    CH1QNo.Background=Brushes.White;
                    break;
                case 2:
                    CH2QNo.Text="";
                    CH2Title.Text="";
                    CH2File.Text="";
                    CH2Description.Text="";
                    CH2Preset.Text="";
                    CH2Pan.Text="";
                    CH2Fin.Text="";
                    CH2Fout.Text="";
                    CH2File.Background=Brushes.White;
                    CH2QNo.Background=Brushes.White;
                    break;
                case 3:
                    CH3QNo.Text="";
                    CH3Title.Text="";
                    CH3File.Text="";
                    CH3Description.Text="";
                    CH3Preset.Text="";
                    CH3Pan.Text="";
                    CH3Fin.Text="";
                    CH3Fout.Text="";
                    CH3File.Background=Brushes.White;
                    CH3QNo.Background=Brushes.White;
                    break;
                case 4:
                    CH4QNo.Text="";
                    CH4Title.Text="";
                    CH4File.Text="";
                    CH4Description.Text="";
                    CH4Preset.Text="";
                    CH4Pan.Text="";
                    CH4Fin.Text="";
                    CH4Fout.Text="";
                    CH4File.Background=Brushes.White;
                    CH4QNo.Background=Brushes.White;
                    break;
                case 5:
                    CH5QNo.Text="";
                    CH5Title.Text="";
                    CH5File.Text="";
                    CH5Description.Text="";
                    CH5Preset.Text="";
                    CH5Pan.Text="";
                    CH5Fin.Text="";
                    CH5Fout.Text="";
                    CH5File.Background=Brushes.White;
                    CH5QNo.Background=Brushes.White;
                    break;
                case 6:
                    CH6QNo.Text="";
                    CH6Title.Text="";
                    CH6File.Text="";
                    CH6Description.Text="";
                    CH6Preset.Text="";
                    CH6Pan.Text="";
                    CH6Fin.Text="";
                    CH6Fout.Text="";
                    CH6File.Background=Brushes.White;
                    CH6QNo.Background=Brushes.White;
                    break;
            }
        }

        /// <summary>
        /// Has no body, so a change in the window's own size does nothing here; the list view is
        /// sized by OnQSheetDockSizeChanged and OnPropertyChanged.
        /// </summary>
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void OnQSheetDockSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only the docked case is handled: the list takes the width left after MainArea and
            // the margin. For example, ActualWidth 1200, MainArea 800 and margin 40 give 360.
            if(!_QSheetWindow.IsFloating)
            {
                QSheetListView.Width = this.ActualWidth - MainArea.Width - m_ListViewWidthMargin;
                QSheetListView.Height = this.ActualHeight - m_ListViewHeightMargin;
            }
        }

        /// <summary>
        /// Sizes the list view from _QSheetWindow's state each time it runs; the floating size is
        /// read first but used only while the pane floats.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            double w = _QSheetWindow.FloatingWidth;
            double h = _QSheetWindow.FloatingHeight;
            if(_QSheetWindow.IsFloating)
            {
                // While floating, the width is the pane width less 20, capped at
                // m_ListViewOriginalWidth. A 500-wide pane with an original width of 600 gives
                // 480, and a 900-wide pane gives 600. A pane 20 or narrower leaves the width as it
                // was.
                if(w>20)
                {
                    if(w-20 > m_ListViewOriginalWidth)
                    {
                        QSheetListView.Width = m_ListViewOriginalWidth;
                    }
                    else
                    {
                        QSheetListView.Width = w-20;
                    }
                }
                // Height keeps an 80 margin, so a 400-high pane gives 320; a pane 80 or lower
                // leaves the height unchanged.
                if(h>80)
                {
                    QSheetListView.Height = h - 80;
                }
            }
            else
            {
                // Resized in floating status, after dokked again.
                if(m_IsInitialized)
                {
                    // The docked branch uses Width and Height rather than the Actual sizes used in
                    // OnQSheetDockSizeChanged.
                    QSheetListView.Width = this.Width-MainArea.Width-m_ListViewWidthMargin;
                    QSheetListView.Height = this.Height-m_ListViewHeightMargin;
                }
            }
        }

        /// <summary>
        /// A double-click makes the selected row's Q the ready Q through SetReady, after the
        /// message area is cleared.
        /// </summary>
        private void OnQListDblClick(object sender, MouseButtonEventArgs e)
        {
            ClearMessage();
            
            SetReady();
        }

        private void SetReady()
        {
            // Nothing happens when no row is selected.
            QSheetViewItem sel_item = (QSheetViewItem)QSheetListView.SelectedItem;
            if(sel_item==null)
                return;

            double qno = sel_item.QNo;
            // source.SetQ positions the channels on the chosen Q. SearchNextQ then overwrites
            // m_CurrentReadyQ with the lowest positive Q among sequential channels, so the stored
            // value comes from the search.
            m_CurrentReadyQ = source.SetQ(qno);
            SearchNextQ();

            bool is_play = false;

            // Only channels 1 to 6 are checked, so the group slots 7 and 8 never count as playing
            // here.
            for(int gch=1; gch<=6; gch++)
            {
                if(m_ChStatus[gch].IsPlay)
                {
                    // If the channel is currently playing, the QNo will be selected.
                    is_play = true;
                    break;
                }
            }
            // If the channel is currently playing (playing channel is only one), 
            // it will stop the playing channel and setup the selected channel.
            if(is_play)
            {
                CloseWavesExceptPlayingCH();
                StandByAllFader();
            }
            else
            {
                StandByAllNext();
            }

            // The displays are refreshed only after the channels are prepared, so they show the
            // newly ready Q.
            InitializeRecordDisp(false);

            DisplayQSheetView();

            DispNextQ();

            PreSetAllSelGroup();
        }

        private void OnQListRightClick(object sender, MouseButtonEventArgs e)
        {
            // A right-click opens the record editor for the selected row, the same as
            // OnRecordModify.
            OnRecordModify(sender, e);
        }

        private void OnQStart(object sender, RoutedEventArgs e)
        {
            OnQStart();
        }
        /// <summary>
        /// Dispatcher.Invoke runs OnQStart on the window's thread and waits. Because OnQStart is
        /// async void, the wait ends at its first await, before any delayed channels have fired.
        /// </summary>
        public void RemoteOnQStart()
        {
            // QStart
            TimerOnQStart d = OnQStart;
            this.Dispatcher.Invoke(d);
        }
        /// <summary>
        /// Fires the ready Q in two phases. First, a polling loop starts each flagged channel once
        /// its delay has passed. Then the on-air Q is recorded, channels optionally advance, and
        /// the next Q is searched and displayed.
        /// </summary>
        public async void OnQStart()
        {
            // QStart!
            ClearMessage();
            // Sized 9 so channel numbers index it directly. Index 0 is reset below but is never
            // acted on or checked for completion.
            bool[] is_acted = new bool[9];

            for(int i=0; i <= 8; i++)
            {
                m_ChStatus[i].IsWaiting = false;
                // A channel waits only if it belongs to the next Q and has a positive delay;
                // channels with no delay fire on the first pass.
                if(m_ChStatus[i].IsNextQStart)
                {
                    if(source.GetDelayTime(i) > 0)
                        m_ChStatus[i].IsWaiting = true;
                }
                is_acted[i] = false;
            }

            // The loop runs as a dispatcher work item and re-reads the Stopwatch without sleeping.
            // It therefore keeps the dispatcher thread occupied until the longest delay has
            // passed, and the rest of OnQStart resumes only after it ends.
            await this.Dispatcher.BeginInvoke(new Action(() => {
            var time_ms = new Stopwatch();
            time_ms.Start();
            long sp = time_ms.ElapsedMilliseconds;
            long cur_time;
            bool is_completed;
                do
                {
                    // Delays are compared with elapsed milliseconds. Example: channel 3 has delay
                    // 0 and channel 2 has delay 500. Channel 3 fires on the first pass, channel 2
                    // fires on the first pass at or after 500 ms, and the loop then ends.
                    cur_time = time_ms.ElapsedMilliseconds-sp;
                    for(int i=1; i <= 8; i++)
                    {
                        if(m_ChStatus[i].IsNextQStart)
                            if(!m_ChStatus[i].IsWaiting || cur_time >= source.GetDelayTime(i))
                            {
                                // is_acted makes each channel fire once, even though the loop
                                // keeps passing over it while others still wait.
                                if(!is_acted[i])
                                {
                                    m_ChStatus[i].IsWaiting = false;
                                    is_acted[i]=true;

                                    // Channels 1 to 6 take one action based on the record, tested
                                    // in this order: stop, fade-out (shared by fade-down), pause,
                                    // and otherwise start.
                                    if(i <= 6)
                                    {
                                        if(source.IsStopQ(i))
                                        {
                                            StopCH(i);
                                        }
                                        else if(source.IsFoutQ(i) || source.IsFdownQ(i))
                                        {
                                            FadeOut(i);
                                        }
                                        else if(source.IsPauseQ(i))
                                        {
                                            PauseCH(i);
                                        }
                                        else
                                        {
                                            ForceStart(i);
                                        }
                                    }
                                    else
                                    {
                                        // Slots 7 and 8 first apply their output selection with
                                        // PreSetSelGroup, then either fade out or start through
                                        // StartFupGR.
                                        PreSetSelGroup(i);
                                        if(source.IsFoutQ(i) || source.IsFdownQ(i))
                                        {
                                            FadeOut(i);
                                        }
                                        else
                                        {
                                            StartFupGR(i);
                                        }
                                    }
                                }
                            }
                    }

                    // The loop ends when no channel 1 to 8 is still waiting. A channel outside the
                    // next Q never waits, so it never holds the loop open.
                    is_completed = true;
                    for(int i=1; i <= 8; i++)
                    {
                        is_completed &= !m_ChStatus[i].IsWaiting;
                    }
                } while(!is_completed);
                time_ms.Stop();
            }), Array.Empty<object>());

            // The ready Q becomes the on-air Q; m_CurrentReadyQ itself is recomputed by
            // SearchNextQ further down.
            m_NowOnAirQ = m_CurrentReadyQ;
            DispCurrentQ();

            // With auto-next on, each channel that was part of this Q advances through
            // FindNextChIndex. A channel 1 to 6 that is playing first gets IsSkipQ set.
            if(setting.IsAutoNextQ)
            {
                for(int i=1; i <= 8; i++)
                {
                    if(m_ChStatus[i].IsNextQStart)
                    {
                        if(i <= 6)
                        {
                            if(m_ChStatus[i].IsPlay)
                            {
                                // Overwrite currently playing channel.
                                m_ChStatus[i].IsSkipQ=true;
                            }
                        }
                        if(i <= 6)
                        {
                            FindNextChIndex(i);
                        }
                        else
                        {
                            // Slots 7 and 8 pass their own number to FindNextChIndex, the same
                            // call the branch above makes for channels 1 to 6.
                            switch(i)
                            {
                                case 7:
                                    FindNextChIndex(7);
                                    break;
                                case 8:
                                    FindNextChIndex(8);
                                    break;
                            }
                        }
                    }
                }
            }

            // Runs after the channels advance, so the ready Q and next-start flags match their new
            // positions before the views are redrawn.
            SearchNextQ();

            DisplayQSheetView();
            InitializeRecordDisp(false);

            DispNextQ();
        }

        /// <summary>
        /// Finds the lowest positive Q among sequential channels, flags every channel sitting on
        /// it, and stores it in m_CurrentReadyQ.
        /// </summary>
        private void SearchNextQ()
        {
            double q = 0;
            int no_q_ch = 0;

            // NextQ Clear
            for(int i=1; i <= 8; i++)
            {
                // All flags are cleared first, so channels flagged by an earlier search are not
                // fired by OnQStart.
                m_ChStatus[i].IsNextQStart = false;
            }

            // Find first NEXT-Q.
            for(int ch=1; ch <= 8; ch++)
            {
                int qno = source.m_QNo[ch];
                if(qno >= 0)
                {
                    double ch_q;

                    // A position greater than the channel's size reads as Q 0, which the positive
                    // test below excludes.
                    if(qno > source.GetQSize(ch))
                    {
                        ch_q = 0;
                    }
                    else
                    {
                        ch_q = source.GetQNo(ch);
                    }

                    // Only sequential channels with a positive Q take part. no_q_ch marks the
                    // first such channel so that its Q seeds q, since the starting 0 would fail
                    // the comparison below.
                    if(source.GetSeqIn(ch) && ch_q > 0)
                    {
                        if(no_q_ch==0)
                            no_q_ch = ch;
                        
                        if(ch==no_q_ch)
                        {
                            q = ch_q;
                            m_ChStatus[ch].IsNextQStart = true;
                        }
                        else
                        {
                            // A smaller Q clears every flag and takes over, while an equal Q joins
                            // the set. Example: ch1 at 3.0, ch2 at 2.0 and ch4 at 2.0 leave ch2
                            // and ch4 flagged, with q = 2.0.
                            if(q >= ch_q)
                            {
                                if(q > ch_q)
                                {
                                    // Initialized all ch that assigned smaler ch and lessor index.
                                    for(int i=1; i <= 8; i++)
                                    {
                                        m_ChStatus[i].IsNextQStart = false;
                                    }
                                }
                                q = ch_q;
                                m_ChStatus[ch].IsNextQStart = true;
                            }
                        }
                    }
                }
            }

            // This is 0 when no channel qualified, which OnCallPreQ treats as nothing being ready.
            m_CurrentReadyQ = q;
        }

        /// <summary>
        /// The sender's name picks the sound.m_Output entry that takes the button state: 0 for
        /// MOutput, 1 for G1OutputG1 and 2 for G2OutputG2. SetAllVolume runs afterwards even if no
        /// name matched.
        /// </summary>
        private void OnOutput(object sender, RoutedEventArgs e)
        {
            // Change Individual output setting(OnAir?).
            if( ((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "MOutput")
            {
                sound.m_Output[0] = (bool)MOutput.IsChecked;
            }
            else if( ((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "G1OutputG1")
            {
                sound.m_Output[1] = (bool)G1OutputG1.IsChecked;
            }
            else if( ((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "G2OutputG2")
            {
                sound.m_Output[2] = (bool)G2OutputG2.IsChecked;
            }
            sound.SetAllVolume();
        }

        private void OnClickOutput(object sender, RoutedEventArgs e)
        {
            OnOutput(sender, e);
        }


        /// <summary>
        /// Channel buttons only record ch and the state, so the shared block at the end stores it
        /// in m_MemberMasterCH and recomputes that one channel. The G1 and G2 buttons write
        /// m_MemberMaster and recompute all volumes, leaving ch at 0 so the shared block is
        /// skipped.
        /// </summary>
        private void OnOutputM(object sender, RoutedEventArgs e)
        {
            int ch=0;
            bool m=false;

            if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch1OutputM")
            {
                ch=1;
                m = (bool)Ch1OutputM.IsChecked;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch2OutputM")
            {
                ch=2;
                m = (bool)Ch2OutputM.IsChecked;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch3OutputM")
            {
                ch=3;
                m = (bool)Ch3OutputM.IsChecked;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch4OutputM")
            {
                ch=4;
                m = (bool)Ch4OutputM.IsChecked;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch5OutputM")
            {
                ch=5;
                m = (bool)Ch5OutputM.IsChecked;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch6OutputM")
            {
                ch=6;
                m = (bool)Ch6OutputM.IsChecked;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "G1OutputM")
            {
                sound.m_MemberMaster[1] = (bool)G1OutputM.IsChecked;
                sound.SetAllVolume();
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "G2OutputM")
            {
                sound.m_MemberMaster[2] = (bool)G2OutputM.IsChecked;
                sound.SetAllVolume();
            }
            if(ch > 0)
            {
                sound.m_MemberMasterCH[ch]=m;
                sound.SetChVolume(ch);
            }
        }
        private void OnClickOutM(object sender, RoutedEventArgs e)
        {
            OnOutputM(sender, e);
        }

        /// <summary>
        /// Both group buttons of the channel are read, so the whole m_MemberGroup value is rebuilt
        /// rather than one bit toggled. G1 gives 2 and G2 adds 4, so both checked give 6 and
        /// neither gives 0.
        /// </summary>
        private void OnOutputG1(object sender, RoutedEventArgs e)
        {
            int ch=0;
            bool g1=false;
            bool g2=false;

            if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch1OutputG1")
            {
                ch=1;
                g1 = (bool)Ch1OutputG1.IsChecked;
                g2 = (bool)Ch1OutputG2.IsChecked;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch2OutputG1")
            {
                ch=2;
                g1 = (bool)Ch2OutputG1.IsChecked;
                g2 = (bool)Ch2OutputG2.IsChecked;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch3OutputG1")
            {
                ch=3;
                g1 = (bool)Ch3OutputG1.IsChecked;
                g2 = (bool)Ch3OutputG2.IsChecked;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch4OutputG1")
            {
                ch=4;
                g1 = (bool)Ch4OutputG1.IsChecked;
                g2 = (bool)Ch4OutputG2.IsChecked;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch5OutputG1")
            {
                ch=5;
                g1 = (bool)Ch5OutputG1.IsChecked;
                g2 = (bool)Ch5OutputG2.IsChecked;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch6OutputG1")
            {
                ch=6;
                g1 = (bool)Ch6OutputG1.IsChecked;
                g2 = (bool)Ch6OutputG2.IsChecked;
            }
            if(ch > 0)
            {
                sound.m_MemberGroup[ch]=0;

                if(g1)
                    sound.m_MemberGroup[ch]=2;
                if(g2)
                    sound.m_MemberGroup[ch]+=4;

                sound.SetChVolume(ch);
            }
        }

        private void OnClickOutG1(object sender, RoutedEventArgs e)
        {
            OnOutputG1(sender, e);
        }

        /// <summary>
        /// Does the same rebuild as OnOutputG1 when reached from a G2 button, so either handler
        /// stores the same value for the same pair of checks.
        /// </summary>
        private void OnOutputG2(object sender, RoutedEventArgs e)
        {
            int ch=0;
            bool g1=false;
            bool g2=false;

            if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch1OutputG2")
            {
                ch=1;
                g1 = (bool)Ch1OutputG1.IsChecked;
                g2 = (bool)Ch1OutputG2.IsChecked;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch2OutputG2")
            {
                ch=2;
                g1 = (bool)Ch2OutputG1.IsChecked;
                g2 = (bool)Ch2OutputG2.IsChecked;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch3OutputG2")
            {
                ch=3;
                g1 = (bool)Ch3OutputG1.IsChecked;
                g2 = (bool)Ch3OutputG2.IsChecked;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch4OutputG2")
            {
                ch=4;
                g1 = (bool)Ch4OutputG1.IsChecked;
                g2 = (bool)Ch4OutputG2.IsChecked;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch5OutputG2")
            {
                ch=5;
                g1 = (bool)Ch5OutputG1.IsChecked;
                g2 = (bool)Ch5OutputG2.IsChecked;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch6OutputG2")
            {
                ch=6;
                g1 = (bool)Ch6OutputG1.IsChecked;
                g2 = (bool)Ch6OutputG2.IsChecked;
            }
            if(ch > 0)
            {
                sound.m_MemberGroup[ch]=0;

                if(g1)
                    sound.m_MemberGroup[ch]=2;
                if(g2)
                    sound.m_MemberGroup[ch]+=4;

                sound.SetChVolume(ch);
            }
        }

        private void OnClickOutG2(object sender, RoutedEventArgs e)
        {
            OnOutputG2(sender, e);
        }

        /// <summary>
        /// X and Y are exclusive on each strip: any change to X sets that strip's Y button
        /// unchecked. Strips 7 and 8 use the G1 and G2 buttons and index m_MemberCrossGroup as 1
        /// and 2.
        /// </summary>
        private void OnOutputX(object sender, RoutedEventArgs e)
        {
            int ch=0;
            bool is_set=false;
            
            if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch1OutputX")
            {
                ch=1;
                is_set = (bool)Ch1OutputX.IsChecked;
                Ch1OutputY.IsChecked = false;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch2OutputX")
            {
                ch=2;
                is_set = (bool)Ch2OutputX.IsChecked;
                Ch2OutputY.IsChecked = false;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch3OutputX")
            {
                ch=3;
                is_set = (bool)Ch3OutputX.IsChecked;
                Ch3OutputY.IsChecked = false;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch4OutputX")
            {
                ch=4;
                is_set = (bool)Ch4OutputX.IsChecked;
                Ch4OutputY.IsChecked = false;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch5OutputX")
            {
                ch=5;
                is_set = (bool)Ch5OutputX.IsChecked;
                Ch5OutputY.IsChecked = false;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch6OutputX")
            {
                ch=6;
                is_set = (bool)Ch6OutputX.IsChecked;
                Ch6OutputY.IsChecked = false;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "G1OutputX")
            {
                ch=7;
                is_set = (bool)G1OutputX.IsChecked;
                G1OutputY.IsChecked = false;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "G2OutputX")
            {
                ch=8;
                is_set = (bool)G2OutputX.IsChecked;
                G2OutputY.IsChecked = false;
            }
            if(ch > 0)
            {
                // Clear cross setting.
                if(ch < 7)
                {
                    // Clearing bit value 1 turns X off. When X is checked, the value is then
                    // assigned 1 outright, which also drops a Y value of 2.
                    sound.m_MemberCross[ch] &= ~1u;

                    if(is_set)
                        sound.m_MemberCross[ch] = 1;

                    sound.SetChVolume(ch);
                }
                else
                {
                    // Group strips feed every output, so all volumes are recomputed rather than
                    // one channel's.
                    sound.m_MemberCrossGroup[ch-6] &= ~1u;

                    if(is_set)
                        sound.m_MemberCrossGroup[ch-6] = 1;
                    sound.SetAllVolume();
                }
            }
        }

        private void OnClickOutX(object sender, RoutedEventArgs e)
        {
            OnOutputX(sender, e);
        }

        /// <summary>
        /// Mirrors OnOutputX with value 2, and unchecks the X button instead of the Y button.
        /// </summary>
        private void OnOutputY(object sender, RoutedEventArgs e)
        {
            int ch=0;
            bool is_set=false;
            
            if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch1OutputY")
            {
                ch=1;
                is_set = (bool)Ch1OutputY.IsChecked;
                Ch1OutputX.IsChecked = false;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch2OutputY")
            {
                ch=2;
                is_set = (bool)Ch2OutputY.IsChecked;
                Ch2OutputX.IsChecked = false;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch3OutputY")
            {
                ch=3;
                is_set = (bool)Ch3OutputY.IsChecked;
                Ch3OutputX.IsChecked = false;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch4OutputY")
            {
                ch=4;
                is_set = (bool)Ch4OutputY.IsChecked;
                Ch4OutputX.IsChecked = false;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch5OutputY")
            {
                ch=5;
                is_set = (bool)Ch5OutputY.IsChecked;
                Ch5OutputX.IsChecked = false;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "Ch6OutputY")
            {
                ch=6;
                is_set = (bool)Ch6OutputY.IsChecked;
                Ch6OutputX.IsChecked = false;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "G1OutputY")
            {
                ch=7;
                is_set = (bool)G1OutputY.IsChecked;
                G1OutputX.IsChecked = false;
            }
            else if(((System.Windows.Controls.Primitives.ToggleButton)sender).Name == "G2OutputY")
            {
                ch=8;
                is_set = (bool)G2OutputY.IsChecked;
                G2OutputX.IsChecked = false;
            }
            if(ch > 0)
            {
                // Clear cross setting.
                if(ch < 7)
                {
                    sound.m_MemberCross[ch] &= ~2u;

                    if(is_set)
                        sound.m_MemberCross[ch] = 2;

                    sound.SetChVolume(ch);
                }
                else
                {
                    sound.m_MemberCrossGroup[ch-6] &= ~2u;

                    if(is_set)
                        sound.m_MemberCrossGroup[ch-6] = 2;
                    sound.SetAllVolume();
                }
            }
        }

        private void OnClickOutY(object sender, RoutedEventArgs e)
        {
            OnOutputY(sender, e);
        }


        /// <summary>
        /// Edits the selected row's record in a RecordDlg. If the dialog is accepted, it writes the
        /// fields back, replaces the play file when needed, moves the record between channels and
        /// rebuilds the Q sheet. The row's integer qno, separate from the record's double m_QNo,
        /// locates the record for both GetQRecord and RemoveRecord.
        /// </summary>
        private void OnRecordModify(object sender, RoutedEventArgs e)
        {
            QSheetViewItem sel_item = (QSheetViewItem)QSheetListView.SelectedItem;
            if(sel_item==null)
                return;

            RecordDlg Dlg = new RecordDlg();

            int ch = sel_item.ch;
            int qno = sel_item.qno;

            Record rec = source.GetQRecord(ch, qno);

            Dlg.RecordDlg_QNo.Text = rec.m_QNo.ToString();
            // The channel combo is zero-based while channels start at 1, hence ch-1 here and +1
            // when the value is read back.
            Dlg.RecordDlg_CH.SelectedIndex = ch-1;
            Dlg.RecordDlg_SeqIn.IsChecked = rec.m_IsSeqIn;
            Dlg.RecordDlg_ATime.Text = rec.GetAtimeString();
            Dlg.RecordDlg_Title.Text = rec.m_Title;
            Dlg.RecordDlg_File.Text = rec.m_WaveFileName;
            Dlg.RecordDlg_PRE.Text = rec.m_FaderLevel.ToString("F1");
            Dlg.RecordDlg_PAN.Text = rec.m_Pan.ToString("F1");
            Dlg.RecordDlg_Fin.Text = rec.m_FinTime.ToString("F1");
            Dlg.RecordDlg_Fout.Text = rec.m_FoutTime.ToString("F1");
            Dlg.RecordDlg_Delay.Text = rec.m_DelayTime.ToString("D");
            Dlg.RecordDlg_Out.IsChecked = rec.m_IsSelOutput;
            Dlg.RecordDlg_Desc.Text = rec.m_Description;

            Dlg.m_WaveFileName = rec.m_WaveFileName;
            Dlg.m_WaveFilePath = rec.m_WaveFilePath;

            Dlg.m_WaveFileFolder = source.m_WaveFileFolder;

            // Each flag set in m_SelGroup checks the matching output box in the dialog.
            uint seloutput = rec.m_SelGroup;
            if((seloutput & Const.GR_M) != 0)
                Dlg.RecordDlg_OutM.IsChecked = true;
            if((seloutput & Const.GR_G1) != 0)
                Dlg.RecordDlg_OutG1.IsChecked = true;
            if((seloutput & Const.GR_G2) != 0)
                Dlg.RecordDlg_OutG2.IsChecked = true;
            if((seloutput & Const.GR_X) != 0)
                Dlg.RecordDlg_OutX.IsChecked = true;
            if((seloutput & Const.GR_Y) != 0)
                Dlg.RecordDlg_OutY.IsChecked = true;
            if((seloutput & Const.GR_ON) != 0)
                Dlg.RecordDlg_OutON.IsChecked = true;
            if((bool)Dlg.ShowDialog())
            {
                // All audio is closed before the record changes, and reopened by AllWaveOpen at
                // the end.
                AllWaveClose();

                int new_ch=Dlg.RecordDlg_CH.SelectedIndex+1;
                // Compared before m_WaveFilePath is overwritten below, so it still sees the old
                // path.
                bool is_file_changed = rec.m_WaveFilePath != Dlg.m_WaveFilePath;
                // Text fields are parsed with Convert, which throws on text that is not a number.
                rec.m_QNo = Convert.ToDouble(Dlg.RecordDlg_QNo.Text);
                rec.m_IsSeqIn = (bool)Dlg.RecordDlg_SeqIn.IsChecked;
                rec.SetAtimeString(Dlg.RecordDlg_ATime.Text);
                rec.m_Title = Dlg.RecordDlg_Title.Text;
                rec.m_WaveFileName = Dlg.m_WaveFileName;
                rec.m_IsContrlCommand = Dlg.m_IsCtrlCommand;
                rec.m_FaderLevel = Convert.ToDouble(Dlg.RecordDlg_PRE.Text);
                rec.m_Pan = Convert.ToDouble(Dlg.RecordDlg_PAN.Text);
                rec.m_FinTime = Convert.ToDouble(Dlg.RecordDlg_Fin.Text);
                rec.m_FoutTime = Convert.ToDouble(Dlg.RecordDlg_Fout.Text);
                rec.m_DelayTime = Convert.ToUInt32(Dlg.RecordDlg_Delay.Text);
                rec.m_IsSelOutput = (bool)Dlg.RecordDlg_Out.IsChecked;
                rec.m_Description = Dlg.RecordDlg_Desc.Text;


                // A new file or a new channel gets a fresh play copy and reopened audio; otherwise
                // the existing play file is kept.
                if(is_file_changed || new_ch != ch)
                {
                    // Delete WaveFile in Play Folder, once the record's audio no longer holds it.
                    rec.AudioClose();
                    rec.DeletePlayFile();

                    // Copy WaveFile in Play Folder.
                    string wav = source.CreatePlayFile(Dlg.m_WaveFilePath);

                    // Backup
                    rec.m_PlayFileName = wav;
                    rec.SetSoundDevice(source.soundDevice);
                    rec.AudioOpen(wav);
                }
                // Set after the old play file is deleted: while the path is the old one, a play
                // file that is the source file itself is spared.
                rec.m_WaveFilePath = Dlg.m_WaveFilePath;

                // The dialog's folder is adopted only when source has no folder yet.
                if(source.m_WaveFileFolder == null || source.m_WaveFileFolder == "")
                {
                    source.m_WaveFileFolder = Dlg.m_WaveFileFolder;
                }

                // Rebuilt from the boxes, using the same flags that loaded them.
                seloutput=0;
                if(Dlg.RecordDlg_OutM.IsChecked == true)
                    seloutput+=Const.GR_M;
                if(Dlg.RecordDlg_OutG1.IsChecked == true)
                    seloutput+=Const.GR_G1;
                if(Dlg.RecordDlg_OutG2.IsChecked == true)
                    seloutput+=Const.GR_G2;
                if(Dlg.RecordDlg_OutX.IsChecked == true)
                    seloutput+=Const.GR_X;
                if(Dlg.RecordDlg_OutY.IsChecked == true)
                    seloutput+=Const.GR_Y;
                if(Dlg.RecordDlg_OutON.IsChecked == true)
                    seloutput+=Const.GR_ON;

                rec.m_SelGroup=seloutput;

                // The record is added to its new channel first, then removed from the old one,
                // which is still addressed by the old ch and qno.
                if(new_ch != ch)
                {
                    // CHを移動した場合に元の位置のレコード削除
                    source.AddRecord(new_ch, rec);
                    source.RemoveRecord(ch, qno, false);
                }               

                // After sorting, SetQ(m_CurrentReadyQ) returns the channels to the ready Q, and
                // the next-Q flags and the list view are rebuilt from that position.
                source.SortQSheet();
                source.SetQ(m_CurrentReadyQ);
                SearchNextQ();
                CreateQSheetView();

                InitializeRecordDisp(true);

                AllWaveOpen();
                StandByAllFader();

                m_IsQSheetDirty = true;
            }
        }

        private void OnCallQ(object sender, RoutedEventArgs e)
        {
            // Empty or non-numeric text reads as 0; a Q of zero or less is ignored.
            double.TryParse(NextQ.Text, out double q);
            if(q <= 0)
                return;

            CallQNo(q);
        }
        /// <summary>
        /// Runs CallQNo on the window's dispatcher and waits for it, passing rq through.
        /// </summary>
        public void RemoteCallQNo(double rq)
        {
            TimerCallQNo d = CallQNo;
            this.Dispatcher.Invoke(d,rq);
        }
        /// <summary>
        /// Readies any Q. SetQ positions the channels, SearchNextQ settles m_CurrentReadyQ and the
        /// flags, and StandByAllNext prepares the channels before the list is rebuilt.
        /// </summary>
        public void CallQNo(double rq)
        {
            m_CurrentReadyQ = source.SetQ(rq);

            // Set Next Q.
            SearchNextQ();
            StandByAllNext();

            InitializeRecordDisp(false);
            CreateQSheetView();
        }

        private void OnCallPreQ(object sender, RoutedEventArgs e)
        {
            OnCallPreQ();
        }
        public void RemoteOnCallPreQ()
        {
            // Call Pre-Q
            TimerOnCallPreQ d = OnCallPreQ;
            this.Dispatcher.Invoke(d);
        }
        public void OnCallPreQ()
        {
            // SearchNextQ leaves 0 when nothing is ready, so there is nothing to step back from.
            if(m_CurrentReadyQ == 0.0)
                return;

            // SetBackQ steps back from the current ready Q, and its result is again replaced by
            // SearchNextQ.
            m_CurrentReadyQ = source.SetBackQ(m_CurrentReadyQ);

            // Set Next Q.
            SearchNextQ();
            StandByAllNext();

            InitializeRecordDisp(false);
            CreateQSheetView();
        }

        private void OnCallNextQ(object sender, RoutedEventArgs e)
        {
            OnCallNextQ();
        }
        public void RemoteOnCallNextQ()
        {
            // Call Next-Q
            TimerOnCallNextQ d = OnCallNextQ;
            this.Dispatcher.Invoke(d);
        }
        public void OnCallNextQ()
        {
            // Unlike OnCallPreQ there is no check for 0, so SetNextQ is called even when nothing
            // is ready.
            m_CurrentReadyQ = source.SetNextQ(m_CurrentReadyQ);

            // Set Next Q.
            SearchNextQ();
            StandByAllNext();

            InitializeRecordDisp(false);
            CreateQSheetView();
        }

        private void MeterTimerStart()
        {
            MeterTimer = new DispatcherTimer();
            // 50 ms gives 20 meter redraws per second, each on the UI thread, where
            // DispatcherTimer ticks.
            MeterTimer.Interval = TimeSpan.FromMilliseconds(50);
            MeterTimer.Tick += new EventHandler(MeterTimerTick);
            MeterTimer.Start();
        }

        private void MeterTimerTick(object sender, EventArgs e)
        {
            double l=0, r=0;

            // l and r start at 0 and are filled by GetSoundLevel; DrawMeter turns them into the
            // image shown in Meter.
            sound.GetSoundLevel(ref l, ref r);
            Meter.Source = meter.DrawMeter(l, r);
       }
    }
}
