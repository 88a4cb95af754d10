/*
 * Turns MIDI input into cue-sheet and mixer commands for the main window. Midi lists the Windows
 * Runtime MIDI input ports and restores the assignment flags and which ports are selected from a
 * JSON file under the local application data folder. It then opens the selected ports and
 * translates each received message into a command ID in its MessageReceived handler. A second path
 * polls receivers kept by MidiCtrl, which wraps NAudio's MidiIn device list, on a 10 ms
 * DispatcherTimer. Both paths end in MidiInProc, which calls MainWindow methods or updates fader,
 * crossfader and pan state. SetParent must come before any message arrives, EnumDeviceList fills
 * the list that Start opens, and Close releases the ports and stops polling.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using NAudio.CoreAudioApi;
using NAudio.Wave;

using Windows.Devices.Enumeration;
using Windows.Devices.Midi;

namespace QMixWPF
{
    /// <summary>
    ///     MIDI入力処理。
    ///     イベント駆動型。
    ///     
    ///     MIDIデバイスが変更されたらDevice_Enumへ。
    /// </summary>
    public class Midi
    {
        /// <summary>
        /// When true, MidiVolume and MidiCross ignore input; it is switched by controller 0x45 on
        /// channel 0 through MidiFaderDisable, and pan is not affected by it.
        /// </summary>
        bool m_IsMidiFaderDisable;
        //	MIDIコントローラー処理
        MidiCtrl midi_ctrl = new MidiCtrl();

        //	デバイスリスト
        public List<MidiDeviceInfo> MidiDeviceList = new List<MidiDeviceInfo>();

        //	MIDIデバイスへの参照
        public List<MidiInPort> MidiInPortList = new List<MidiInPort>();

        /// <summary>
        /// Only loaded from and saved to the settings file in this class; Start does not consult
        /// it.
        /// </summary>
        public bool m_IsStartupConnect = true;

        //	唯一の親
        public MainWindow parent;

        /// <summary>
        /// Chooses what a System Real-Time Start message does: true starts the current cue, false
        /// runs auto-run. The Windows Runtime handler reads it when each message arrives, while
        /// MidiCtrl gets a copy when Start runs.
        /// </summary>
        public bool m_Assign_SysRealMes = true;

        /// <summary>
        /// The same choice for a Note On with nonzero velocity on channel 0: cue start when true,
        /// auto-run run when false.
        /// </summary>
        public bool m_Assign_NoteOn = true;
        /// <summary>
        /// System Real-Time Stop: stop everything when true, auto-run stop when false.
        /// </summary>
        public bool m_Assign_Stop = true;
        /// <summary>
        /// Controller 120 (All Sound Off), on any channel: stop everything when true, auto-run stop
        /// when false. All four flags are persisted by the settings file methods.
        /// </summary>
        public bool m_Assign_CCSoundOff = true;

        //	フェーダー現在値取得用
        public int[] MidiFader = new int[9];
        /// <summary>
        /// Relative mode per channel, indexed like MidiFader and switched by controller 0 on
        /// channels 1 to 8. MidiFader holds the last raw 0-127 gauge of each channel as the
        /// reference, and in relative mode MidiVolume adds the change between successive gauges to
        /// the current volume instead of setting it outright.
        /// </summary>
        bool[] m_IsMidiFaderRelative = new bool[9];

        /// <summary>
        /// ApplicationIdle priority means ticks run on the dispatcher of the thread that built this
        /// object, and only after higher-priority work is done.
        /// </summary>
        DispatcherTimer m_MidiTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);

        /// <summary>
        /// Must be set before any port or timer delivers a message, since most commands in
        /// MidiInProc go through parent or parent.sound.
        /// </summary>
        public void SetParent(MainWindow parent)
        {
            this.parent = parent;
        }

        public void Initialize()
        {
        }

        /// <summary>
        ///     MIDIデバイスリストを作成
        /// </summary>
        public void EnumDeviceList(Setting setting)
        {
            MidiDeviceList.Clear();

            //
            //	UWP API
            //
            var task = Task.Run(async () =>
            {
                return await EnumDeviceListAsync(setting);
            });

            // The enumeration runs on the thread pool and this call blocks on Result; the awaits
            // inside do not need the calling thread to resume, so a UI-thread caller does not
            // deadlock. A failure surfaces here as an AggregateException.
            MidiDeviceList = task.Result;

            // Must run after the list is filled, because saved selections are matched against it
            // by Id.
            MidiDeviceSettingRead();
        }

        /// <summary>
        /// Returns a new list with one entry per Windows Runtime MIDI input port and leaves the
        /// field untouched; the setting parameter is not used. Every entry starts selected, so a
        /// device missing from the saved file is opened by Start.
        /// </summary>
        public async Task<List<MidiDeviceInfo>> EnumDeviceListAsync(Setting setting)
        {
            var MidiDeviceList = new List<MidiDeviceInfo>();

            //
            //	UWP API
            //
            {
                // GetDeviceSelector supplies the query string for MIDI input ports, and
                // FindAllAsync returns the devices that match it at this moment.
                var devices = await DeviceInformation.FindAllAsync(MidiInPort.GetDeviceSelector());
                foreach (var d in devices)
                {
                    MidiDeviceInfo info = new MidiDeviceInfo();
                    info.Name = d.Name;
                    info.Id = d.Id;

                    info.IsSelected = true;
                    // Start opens only entries of this type.
                    info.Type = "UWP";

                    MidiDeviceList.Add(info);
                }
            }

            return MidiDeviceList;
        }

        /// <summary>
        /// Overlays the saved flags and per-device selections onto the current state. It returns
        /// with nothing changed when the local application data folder is missing, when the file
        /// does not exist, or when the file's version is older than Const.MidiVersion.
        /// </summary>
        void MidiDeviceSettingRead()
        {
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (Directory.Exists(dir) == false) return;

            // Missing company and product folders are created even though this is a read.
            dir += "\\" + Const.Company;
            if (Directory.Exists(dir) == false)
                Directory.CreateDirectory(dir);

            dir += "\\" + Const.Product;
            if (Directory.Exists(dir) == false)
                Directory.CreateDirectory(dir);

            string path = dir + "\\MidiDeviceList.json";
            if (File.Exists(path) == false) return;

            try
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    string readString = sr.ReadToEnd();
                    // A null Version or a null device list in the file throws inside this block
                    // and ends in the error box below.
                    JsonMidiDeviceSetting json = JsonSerializer.Deserialize<JsonMidiDeviceSetting>(readString);
                    if (json != null)
                    {
                        // An older file is ignored as a whole, so the flags keep their current
                        // values as well as the selections.
                        if(CheckMidiVersion(json.Version) == false)
                        {
                            return;
                        }

                        m_Assign_SysRealMes = json.m_Assign_SysRealMes;
                        m_Assign_NoteOn = json.m_Assign_NoteOn;
                        m_Assign_Stop = json.m_Assign_Stop;
                        m_Assign_CCSoundOff = json.m_Assign_CCSoundOff;
                        m_IsStartupConnect = json.m_IsStartupConnect;

                        // Matching is by Id only: saved entries for devices no longer present are
                        // ignored, and present devices absent from the file stay selected.
                        foreach (JsonMidiDeviceInfo jsoninfo in json.MidiDeviceInfo)
                        {
                            MidiDeviceInfo info = MidiDeviceList.Find(x => x.Id == jsoninfo.Id);
                            if (info != null)
                            {
                                info.IsSelected = jsoninfo.IsSelected;
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                // Any read or parse failure is reported, and values applied before the failure
                // stay in place.
                MessageBox.Show("MIDI設定ファイルの読み込みに失敗しました。\n" + e.Message, "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Compares only the major and minor parts as a decimal number. Example: a stored "2.1.3"
        /// becomes "2.1" and parses as 2.1; it is accepted if Const.MidiVersion yields 2.0 and
        /// rejected if it yields 2.2. A string that does not parse leaves its number at 0.
        /// </summary>
        private bool CheckMidiVersion(string version)
        {
            double db_version = 0;
            string[] arSplit = version.Split(new char[] { '.' });
            string Ver = version;
            // A string with one or two parts is parsed as it stands, so "2" gives 2 and "2.1"
            // gives 2.1.
            if (arSplit.Length > 2)
            {
                Ver = arSplit[0] + "." + arSplit[1];
            }

            double.TryParse(Ver, out db_version);

            double db_compare_version = 0;
            string version_data = Const.MidiVersion;
            string[] arSplit2 = version_data.Split(new char[] { '.' });
            string Ver2 = version_data;
            if (arSplit2.Length > 2)
            {
                Ver2 = arSplit2[0] + "." + arSplit2[1];
            }

            double.TryParse(Ver2, out db_compare_version);

            // An equal or newer stored version passes.
            if (db_version < db_compare_version) return false;

            return true;
        }

        /// <summary>
        /// Writes the current flags and every listed device, selected or not, replacing the file.
        /// It returns silently when the local application data folder is missing.
        /// </summary>
        public void MidiDeviceSettingWrite()
        {
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (Directory.Exists(dir) == false) return;

            dir += "\\" + Const.Company;
            if (Directory.Exists(dir) == false)
                Directory.CreateDirectory(dir);

            dir += "\\" + Const.Product;
            if (Directory.Exists(dir) == false)
                Directory.CreateDirectory(dir);

            string path = dir + "\\MidiDeviceList.json";
            try
            {
                var json = new JsonMidiDeviceSetting();
                // Stamped with the current version so that CheckMidiVersion accepts the file on
                // the next read.
                json.Version = Const.MidiVersion;
                json.m_Assign_SysRealMes = this.m_Assign_SysRealMes;
                json.m_Assign_NoteOn = this.m_Assign_NoteOn;
                json.m_Assign_Stop = this.m_Assign_Stop;
                json.m_Assign_CCSoundOff = this.m_Assign_CCSoundOff;
                json.m_IsStartupConnect = this.m_IsStartupConnect;

                foreach (var info in MidiDeviceList)
                {
                    JsonMidiDeviceInfo jsoninfo = new JsonMidiDeviceInfo();
                    jsoninfo.Name = info.Name;
                    jsoninfo.Id = info.Id;
                    // Only Id and IsSelected are read back; Name and Type stay in the file for
                    // whoever reads it.
                    jsoninfo.IsSelected = info.IsSelected;
                    jsoninfo.Type = info.Type;

                    json.MidiDeviceInfo.Add(jsoninfo);
                }

                var options = new JsonSerializerOptions
                {
                    WriteIndented = true,
                    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                };

                string jsonString = JsonSerializer.Serialize(json, options);

                // false overwrites the file instead of appending to it.
                using (StreamWriter sw = new StreamWriter(path, false))
                {
                    sw.WriteLine(jsonString);
                }
            }
            catch (Exception e)
            {
                // A failure is reported and the previous file, if any, may remain.
                MessageBox.Show("MIDI設定ファイルの書き込みに失敗しました。\n" + e.Message, "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            finally
            {
            }
        }

        /// <summary>
        ///     MIDIリスナー開始
        /// </summary>
        public async void Start()
        {
            //
            //	UWP MIDI API
            //
            midi_ctrl.SetAssignFlag(
                m_Assign_NoteOn,
                m_Assign_CCSoundOff,
                m_Assign_SysRealMes,
                m_Assign_Stop);

            //
            //	UWP開始
            //
            for (int i = 0; i < MidiDeviceList.Count; i++)
            {
                // MidiCtrl was given a copy of the flags just above, so any receiver it starts
                // later uses the values current at this call, while the Windows Runtime handler
                // reads the fields live. Deselected devices are skipped.
                if (MidiDeviceList[i].IsSelected == false) continue;
                // Only Windows Runtime entries are opened here.
                if (MidiDeviceList[i].Type != "UWP") continue;
                
                // Each await completes before the next port is requested, so ports open one after
                // another. Start is async void, so a caller can neither wait for this loop nor
                // catch its exceptions.
                var dev = await MidiInPort.FromIdAsync(MidiDeviceList[i].Id);
                // FromIdAsync yields null when the port cannot be opened; that device is skipped
                // without notice.
                if (dev == null) continue;

                // Messages arrive through this handler until the port is disposed in Close.
                dev.MessageReceived += MidiInputDevice_MessageReceived;
                // Kept so that Close can dispose it.
                MidiInPortList.Add(dev);
            }
        }

        /// <summary>
        /// Maps one Windows Runtime MIDI message to a command ID plus note, channel and value, then
        /// hands them to MidiInProc. Channels are 0-based here, so channel 0 is MIDI channel 1.
        /// Message types with no mapping leave command_mes at 0, which MidiInProc ignores.
        /// </summary>
        private void MidiInputDevice_MessageReceived(MidiInPort sender, MidiMessageReceivedEventArgs args)
        {
            var midiMessage = args.Message;

            uint command_mes = 0;
            uint midi_ch = 0;
            uint midi_note = 0;
            uint midi_val = 0;
            switch (midiMessage.Type)
            {
                case MidiMessageType.NoteOff:
                    {
                        MidiNoteOffMessage note = (MidiNoteOffMessage)midiMessage;
                        midi_ch = note.Channel;
                        midi_val = note.Velocity;
                        // A Note Off with nonzero release velocity fades the channel out; velocity
                        // 0 stops it at once.
                        if (midi_val > 0)
                        {
                            command_mes = Const.ID_MIDI_CH_FOUT;
                        }
                        else
                        {
                            command_mes = Const.ID_MIDI_CH_STOP;
                        }
                    }
                    break;
                case MidiMessageType.NoteOn:
                    {
                        MidiNoteOnMessage note = (MidiNoteOnMessage)midiMessage;
                        midi_ch = note.Channel;
                        midi_val = note.Velocity;
                        // Channel 0 (shown as MIDI channel 1) works as the global cue trigger; any
                        // other channel starts playback on the channel with that number. Velocity
                        // 0 is a key release, handled as a Note Off with velocity 0.
                        if (midi_val == 0)
                        {
                            command_mes = Const.ID_MIDI_CH_STOP;
                        }
                        else if (midi_ch == 0)
                        {
                            // m_Assign_NoteOn chooses between starting the current cue and running
                            // auto-run.
                            if (m_Assign_NoteOn == true)
                            {
                                command_mes = Const.ID_MIDI_Q_START;
                            }
                            else
                            {
                                command_mes = Const.ID_MIDI_AUTORUN_RUN;
                            }
                        }
                        else
                        {
                            // The channel number, 1 to 15, is the target; the note number is never
                            // read.
                            command_mes = Const.ID_MIDI_CH_START;
                        }
                    }
                    break;
                case MidiMessageType.PolyphonicKeyPressure:
                    {
                        MidiPolyphonicKeyPressureMessage p = (MidiPolyphonicKeyPressureMessage)midiMessage;
                    }
                    break;
                case MidiMessageType.ControlChange:
                    {
                        MidiControlChangeMessage cc = (MidiControlChangeMessage)midiMessage;
                        midi_ch = cc.Channel;
                        uint controller = cc.Controller;
                        uint control_value = cc.ControlValue;

                        // Controllers 120 (All Sound Off) and 121 (Reset All Controllers) are
                        // tested before the channel split, so they act the same on every channel.
                        if (controller == 120)
                        {
                            if (m_Assign_CCSoundOff == true)
                            {
                                command_mes = Const.ID_MIDI_ALLSTOP;
                            }
                            else
                            {
                                command_mes = Const.ID_MIDI_AUTORUN_STOP;
                            }
                        }
                        else if (controller == 121)
                        {
                            // Rewinds to cue 0 through RemoteCallQNo.
                            command_mes = Const.ID_MIDI_REWIND;
                        }
                        else if (midi_ch == 0)
                        {
                            //	全体CC
                            if (controller == 120)
                            {
                                if (m_Assign_CCSoundOff == true)
                                {
                                    command_mes = Const.ID_MIDI_ALLSTOP;
                                }
                                else
                                {
                                    command_mes = Const.ID_MIDI_AUTORUN_STOP;
                                }
                            }
                            else if (controller == 0x60)
                            {
                                //	NEXT
                                if (control_value > 0)
                                {
                                    // On channel 0, controller 0x60 (96) steps to the next
                                    // cue-sheet entry and 0x61 (97) to the previous one; a value
                                    // of 0 does nothing.
                                    command_mes = Const.ID_MIDI_QSHEET_NEXT;
                                }
                            }
                            else if (controller == 0x61)
                            {
                                //	PRE
                                if (control_value > 0)
                                {
                                    command_mes = Const.ID_MIDI_QSHEET_PREV;
                                }
                            }
                            else if (controller == 0x45)
                            {
                                // The value of controller 0x45 (69), passed on as the note
                                // argument, switches fader input off when above 0 and back on at
                                // 0.
                                midi_note = control_value;
                                command_mes = Const.ID_MIDI_CH_FREE;
                            }
                            else if (controller == 7)
                            {
                                // On channel 0, controller 7 drives the master volume, because
                                // MidiVolume treats channel 0 as the master.
                                midi_val = control_value;
                                command_mes = Const.ID_MIDI_VOLUME;
                            }
                            else if (controller == 8)
                            {
                                midi_val = control_value;
                                // Controller 8 moves the crossfader from any channel, since
                                // MidiCross ignores the channel.
                                command_mes = Const.ID_MIDI_CROSS;
                            }
                        }
                        else
                        {
                            if (controller == 0)
                            {
                                // Controller 0 on channels 1 to 15 sets relative mode for that
                                // channel: a value above 0 turns it on, 0 turns it off.
                                midi_note = control_value;
                                command_mes = Const.ID_MIDI_CH_RELATIVE;
                            }
                            else if (controller == 7)
                            {
                                midi_val = control_value;
                                // Drives this channel's fader.
                                command_mes = Const.ID_MIDI_VOLUME;
                            }
                            else if (controller == 8)
                            {
                                midi_val = control_value;
                                command_mes = Const.ID_MIDI_CROSS;
                            }
                            else if (controller == 10)
                            {
                                midi_val = control_value;
                                // Pan for this channel, centred on value 64.
                                command_mes = Const.ID_MIDI_PAN;
                            }
                            else if (controller == 0x60 && control_value > 0)
                            {
                                // Controller 0x60 with a nonzero value passes this channel to
                                // RemoteFindNextChIndex.
                                command_mes = Const.ID_MIDI_CH_NEXT;
                            }
                        }
                    }
                    break;
                case MidiMessageType.ProgramChange:
                    {
                        MidiProgramChangeMessage pc = (MidiProgramChangeMessage)midiMessage;
                        midi_ch = pc.Channel;
                        // The program number is ignored; only the channel decides between rewind
                        // on channel 0 and the channel-next command.
                        if (midi_ch == 0)
                        {
                            command_mes = Const.ID_MIDI_REWIND;
                        }
                        else
                        {
                            command_mes = Const.ID_MIDI_CH_NEXT;
                        }
                    }
                    break;
                case MidiMessageType.ChannelPressure:
                    {
                        MidiChannelPressureMessage ch_p = (MidiChannelPressureMessage)midiMessage;
                    }
                    break;
                case MidiMessageType.PitchBendChange:
                    {
                        MidiPitchBendChangeMessage pit = (MidiPitchBendChangeMessage)midiMessage;
                    }
                    break;
                case MidiMessageType.SystemExclusive:
                    {
                        MidiSystemExclusiveMessage sys = (MidiSystemExclusiveMessage)midiMessage;
                    }
                    break;
                case MidiMessageType.MidiTimeCode:
                    {
                        MidiTimeCodeMessage time_code = (MidiTimeCodeMessage)midiMessage;
                    }
                    break;
                case MidiMessageType.SongPositionPointer:
                    {
                        MidiSongPositionPointerMessage song_pos = (MidiSongPositionPointerMessage)midiMessage;
                    }
                    break;
                case MidiMessageType.SongSelect:
                    {
                        MidiSongSelectMessage song_select = (MidiSongSelectMessage)midiMessage;
                    }
                    break;
                case MidiMessageType.TuneRequest:
                    {
                        MidiTuneRequestMessage tune_request = (MidiTuneRequestMessage)midiMessage;
                    }
                    break;
                case MidiMessageType.TimingClock:
                    {
                        MidiTimingClockMessage timingClock = (MidiTimingClockMessage)midiMessage;
                    }
                    break;
                case MidiMessageType.Start:
                    {
                        MidiStartMessage start = (MidiStartMessage)midiMessage;
                        // System Real-Time Start has no channel, so midi_ch stays 0.
                        if (m_Assign_SysRealMes == true)
                        {
                            command_mes = Const.ID_MIDI_Q_START;
                        }
                        else
                        {
                            command_mes = Const.ID_MIDI_AUTORUN_RUN;
                        }
                    }
                    break;
                case MidiMessageType.Continue:
                    {
                        MidiContinueMessage cont = (MidiContinueMessage)midiMessage;
                        // Continue always runs auto-run, whatever the flags say.
                        command_mes = Const.ID_MIDI_AUTORUN_RUN;
                    }
                    break;
                case MidiMessageType.Stop:
                    {
                        MidiStopMessage stop = (MidiStopMessage)midiMessage;
                        if (m_Assign_Stop == true)
                        {
                            command_mes = Const.ID_MIDI_ALLSTOP;
                        }
                        else
                        {
                            command_mes = Const.ID_MIDI_AUTORUN_STOP;
                        }
                    }
                    break;
                case MidiMessageType.ActiveSensing:
                    {
                        MidiActiveSensingMessage sensing = (MidiActiveSensingMessage)midiMessage;
                    }
                    break;
                case MidiMessageType.SystemReset:
                    {
                        MidiSystemResetMessage reset = (MidiSystemResetMessage)midiMessage;
                        // System Reset rewinds to cue 0, like controller 121.
                        command_mes = Const.ID_MIDI_REWIND;
                    }
                    break;
                case MidiMessageType.None:
                    // The None type carries no message and is raised as an error inside the port's
                    // event.
                    throw new InvalidOperationException();
            }

            // The note value travels in MidiInProc's onoff argument, and midi_val travels in vol.
            MidiInProc(command_mes, midi_note, midi_ch, midi_val);
        }

        /// <summary>
        /// Shared by the Windows Runtime handler and the timer path. onoff carries either an on/off
        /// flag or a controller value depending on the command. midi_ch is 0 to 15 and is used
        /// directly as an index, so the channel commands of channels above 8, which the mixer does
        /// not have, are dropped.
        /// </summary>
        public void MidiInProc(uint command_mes, uint onoff, uint midi_ch, uint vol)
        {
            int ch = (int)midi_ch;
            // The guard compares command IDs numerically: it clears only commands whose Const
            // value is at or above ID_MIDI_VOLUME, except the crossfader, which has no channel. A
            // cleared command falls through to the default case.
            if (ch >= MidiFader.Length && command_mes >= Const.ID_MIDI_VOLUME && command_mes != Const.ID_MIDI_CROSS) command_mes = 0;

            switch (command_mes)
            {
                case Const.ID_MIDI_Q_START:
                    parent.RemoteOnQStart();
                    break;
                case Const.ID_MIDI_ALLSTOP:
                    parent.RemoteOnStopAll();
                    break;
                case Const.ID_MIDI_REWIND:
                    // Cue 0 is the rewind target shared by controller 121, a channel 0 program
                    // change and System Reset.
                    parent.RemoteCallQNo(0);
                    break;
                case Const.ID_MIDI_AUTORUN_RESTART:
                    // The Windows Runtime handler never produces this ID; it can arrive from the
                    // polled receivers or from other callers of this public method.
                    parent.RemoteOnAutoRunRestart();
                    break;
                case Const.ID_MIDI_AUTORUN_RUN:
                    parent.RemoteOnAutoRunRun();
                    break;
                case Const.ID_MIDI_AUTORUN_STOP:
                    parent.RemoteOnAutoRunStop();
                    break;
                case Const.ID_MIDI_QSHEET_NEXT:
                    parent.RemoteOnCallNextQ();
                    break;
                case Const.ID_MIDI_QSHEET_PREV:
                    parent.RemoteOnCallPreQ();
                    break;
                case Const.ID_MIDI_CH_FREE:
                    // The on/off value rides in onoff, not vol.
                    MidiFaderDisable((int)onoff);
                    break;
                case Const.ID_MIDI_VOLUME:
                    MidiVolume(ch, (int)vol);
                    break;
                case Const.ID_MIDI_CROSS:
                    MidiCross((int)vol);
                    break;
                case Const.ID_MIDI_CH_RELATIVE:
                    // The same applies here: onoff carries the controller value.
                    MidiFaderRelative(ch, (int)onoff);
                    break;
                case Const.ID_MIDI_PAN:
                    // Pan takes the raw unsigned 0-127 value.
                    MidiPan(ch, vol);
                    break;
                case Const.ID_MIDI_CH_NEXT:
                    parent.RemoteFindNextChIndex(ch);
                    break;
                case Const.ID_MIDI_CH_FOUT:
                    parent.FadeOut(ch);
                    break;
                case Const.ID_MIDI_CH_STOP:
                    parent.RemoteStopCH(ch);
                    break;
                case Const.ID_MIDI_CH_START:
                    parent.RemotePlayStartCH(ch);
                    break;
                case 4://MIDI_QSTOP	
                default:
                    break;
            }
        }


        //	MIDIリスナー終了
        public void Close()
        {
            for (int i = 0; i < MidiInPortList.Count; i++)
            {
                // Disposing each port ends its MessageReceived events.
                MidiInPortList[i].Dispose();
            }
            MidiInPortList.Clear();

            // The timer stops before MidiCtrl closes the receivers that it polls.
            m_MidiTimer.Stop();
            midi_ctrl.Close();
        }

        //	MMEタイマー開始
        public void MMEMidiTimerStart()
        {
            // With no receivers in MidiCtrl there is nothing to poll, so the timer is not started;
            // receivers must already exist when this is called.
            if (midi_ctrl.m_MidiReceiverSize <= 0) return;

            // Polls every 10 ms, subject to the ApplicationIdle priority.
            m_MidiTimer.Interval = TimeSpan.FromMilliseconds(10);
            m_MidiTimer.Tick += MidiTimerTick;
            m_MidiTimer.Start();
        }

        /// <summary>
        /// Drains the receivers in order of their position. For each one the pass count is the
        /// queue size read at the start, and a false from GetMessage skips that pass without
        /// dispatching anything.
        /// </summary>
        private void MidiTimerTick(Object sender, EventArgs e)
        {
            for (int i = 0; i < midi_ctrl.m_MidiReceiverSize; i++)
            {
                uint command_mes = 0;
                uint midi_ch = 0;
                uint onoff = 0;
                uint vol = 0;
                int nSize = midi_ctrl.GetMessageListSize(i);
                for (int si = 0; si < nSize; si++)
                {
                    if (midi_ctrl.GetMessage(i, ref command_mes, ref midi_ch, ref onoff, ref vol) == false) continue;

                    MidiInProc(command_mes, onoff, midi_ch, vol);
                }
            }
        }

        /// <summary>
        /// Maps a 0-127 gauge onto the 0-10 volume scale. Channel 0 sets the master volume and
        /// applies it to all outputs. Channels 1 to 6 and groups 7 and 8 go through
        /// RemoteSetChFader, either set outright or, in relative mode, moved by an offset from the
        /// current volume.
        /// </summary>
        private void MidiVolume(int ch, int gauge)
        {
            if (m_IsMidiFaderDisable == true)
            {
                return;
            }

            if (ch == 0)
            {
                // Example: gauge 64 gives 64/127 = 0.504, a master volume of 5.04, and gauge 127
                // gives 10.
                double db = gauge / 127.0;
                parent.sound.m_MasterVolume = db * 10;
                parent.sound.SetAllVolume();
            }
            else
            {
                double db = 0;

                // Indexes 1..8 are valid for the arrays, which hold 9 entries; MidiInProc drops
                // channels 9 and higher.
                if (m_IsMidiFaderRelative[ch] == true)
                {
                    //	現在ゲージ値が０の場合はなにもしない
                    if (MidiFader[ch] == 0)
                    {
                        //	値を保存するのみ
                        MidiFader[ch] = gauge;
                        // A stored 0 means there is no reference yet, including after
                        // MidiFaderDisable clears the array, so the first message only records the
                        // gauge. A real gauge of 0 has the same effect on the message that follows
                        // it.
                        return;
                    }

                    //	現在値取得
                    if (ch <= 6)
                    {
                        // Channels 1 to 6 read their own volume; channels 7 and 8 read group
                        // volumes 1 and 2.
                        db = parent.sound.m_ChVolume[ch];
                    }
                    else
                    {
                        db = parent.sound.m_GroupVolume[ch - 6];
                    }

                    //	db=>127ゲージ値呼び変換
                    double d = (db / 10) * 127;
                    // Worked example: a current volume of 5 gives d = 63.5; a previous gauge of 60
                    // and a new gauge of 70 add 10, giving d = 73.5, which converts back to 5.79.
                    double value = (gauge - MidiFader[ch]);
                    d += value;

                    //	値保存
                    MidiFader[ch] = gauge;
                    //	MIDIゲージ値をdbへ変換
                    db = (d / 127) * 10;
                    // Clamped to the 0-10 scale, so turning a knob past the end cannot push the
                    // fader out of range.
                    if (db > 10)
                    {
                        db = 10;
                    }
                    else if (db < 0)
                    {
                        db = 0;
                    }
                }
                else
                {
                    //	値保存
                    MidiFader[ch] = gauge;
                    //	MIDIゲージ値をdbへ変換
                    db = (gauge / 127.0) * 10;
                }

                // Both modes arrive here with a value from 0 to 10.
                parent.RemoteSetChFader(ch, db);
            }
        }

        private void MidiCross(int midi_gauge)
        {
            if (m_IsMidiFaderDisable == true)
            {
                return;
            }

            // Example: 0 gives 0, 64 gives 5.04, and 127 gives 10.
            double FaderRange = (midi_gauge / 127.0) * 10;

            parent.RemoteSetCrossFader(FaderRange);
        }

        private void MidiPan(int ch, uint pan)
        {
            // Maps 0-127 onto -1..1 around 64: 64 gives 0 and 127 gives 1, while 0 gives -64/63,
            // about -1.016, which the clamp turns into -1.
            double dPan = ((int)pan - 64) / 63.0;
            if (dPan > 1.0)
            {
                dPan = 1.0;
            }
            else if (dPan < -1.0)
            {
                dPan = -1.0;
            }

            // Writes pan directly to sound state from the calling thread, and it is not blocked by
            // the fader disable flag. The groups (7 and 8) have no pan.
            if (ch >= parent.sound.m_FaderPan.Length) return;
            parent.sound.m_FaderPan[ch] = dPan;
            parent.sound.SetChVolume(ch);
        }

        /// <summary>
        /// Any value above 0 turns relative mode on for the channel and 0 turns it off; the
        /// channel's stored gauge in MidiFader is left as it is.
        /// </summary>
        private void MidiFaderRelative(int ch, int onoff)
        {
            if (onoff > 0)
            {
                m_IsMidiFaderRelative[ch] = true;
            }
            else
            {
                m_IsMidiFaderRelative[ch] = false;
            }
        }

        /// <summary>
        /// Disabling also zeroes all nine stored gauges, so each relative fader records a fresh
        /// reference before it moves its channel again.
        /// </summary>
        private void MidiFaderDisable(int onoff)
        {
            if (onoff > 0)
            {
                m_IsMidiFaderDisable = true;
                // Covers indexes 0 to 8, the full length of MidiFader.
                for (int i = 0; i <= 8; i++)
                {
                    MidiFader[i] = 0;
                }
            }
            else
            {
                m_IsMidiFaderDisable = false;
            }
        }
    }

    /// <summary>
    /// Holds the cached NAudio MIDI input device list and the MidiDevice receivers that Midi polls
    /// on its timer. Receivers are addressed by their position in m_MidiReceiver, not by device ID.
    /// </summary>
    public class MidiCtrl
    {
        /// <summary>
        /// The number of NAudio MIDI input devices at the last EnumMidiDriver call; each cache
        /// below holds this many entries.
        /// </summary>
        public int m_MidiDriverSize = 0;
        /// <summary>
        /// Kept equal to m_MidiReceiver.Count by Start and reset by Close; Midi uses it as the loop
        /// bound when polling.
        /// </summary>
        public int m_MidiReceiverSize = 0;

        /// <summary>
        /// These flags are handed to each receiver that Start creates.
        /// </summary>
        private bool m_Assign_NoteOn;
        private bool m_Assign_CCSoundOff;
        private bool m_Assign_SysRealMes;
        private bool m_Assign_Stop;

        private List<string> product_names = new List<string>();
        private List<int> product_ids = new List<int>();
        private List<NAudio.Manufacturers> manufacturer_ids = new List<NAudio.Manufacturers>();

        //	MIDI波の奪取
        private List<MidiDevice> m_MidiReceiver = new List<MidiDevice>();

        public MidiCtrl() { }

        /// <summary>
        /// Rebuilds the three caches from scratch with one entry per device index, from 0 to
        /// NumberOfDevices - 1, so the index taken by GetMidiCaps and GetMidiDeviceName is the
        /// NAudio device number.
        /// </summary>
        public void EnumMidiDriver()
        {
            m_MidiDriverSize = NAudio.Midi.MidiIn.NumberOfDevices;

            product_names = new List<string>();
            product_ids = new List<int>();
            manufacturer_ids = new List<NAudio.Manufacturers>();

            for (int i = 0; i < m_MidiDriverSize; i++)
            {
                product_names.Add(NAudio.Midi.MidiIn.DeviceInfo(i).ProductName);
                product_ids.Add(NAudio.Midi.MidiIn.DeviceInfo(i).ProductId);
                manufacturer_ids.Add(NAudio.Midi.MidiIn.DeviceInfo(i).Manufacturer);
            }
        }

        /// <summary>
        /// i must be below m_MidiDriverSize from the last enumeration; otherwise the list indexer
        /// throws.
        /// </summary>
        public void GetMidiCaps(int i, ref NAudio.Manufacturers Mid, ref int Pid)
        {
            Mid = manufacturer_ids[i];
            Pid = product_ids[i];
        }

        public string GetMidiDeviceName(int i)
        {
            return product_names[i];
        }

        /// <summary>
        /// devID is the NAudio input device number. The new receiver takes the flags set by the
        /// most recent SetAssignFlag call.
        /// </summary>
        public void Start(int devID)
        {
            MidiDevice midiDevice = new MidiDevice();
            midiDevice.deviceID = devID;

            m_MidiReceiver.Add(midiDevice);

            midiDevice.SetAssignFlag(m_Assign_NoteOn, m_Assign_CCSoundOff, m_Assign_SysRealMes, m_Assign_Stop);

            midiDevice.Start();

            // Updating the size lets the next timer tick poll the new receiver.
            m_MidiReceiverSize = m_MidiReceiver.Count;
        }

        public void Close()
        {
            // Nothing to close when no receiver was started.
            if (m_MidiReceiverSize <= 0) return;

            for (int i = 0; i < m_MidiReceiverSize; i++)
            {
                m_MidiReceiver[i].Close();
            }

            m_MidiReceiver.Clear();
            m_MidiReceiverSize = 0;
        }

        /// <summary>
        /// Does not touch receivers that are already running; only later Start calls pass these
        /// values on.
        /// </summary>
        public void SetAssignFlag(bool NoteOn, bool CCSoundOff, bool SysRealMes, bool Stop)
        {
            m_Assign_NoteOn = NoteOn;
            m_Assign_CCSoundOff = CCSoundOff;
            m_Assign_SysRealMes = SysRealMes;
            m_Assign_Stop = Stop;
        }

        /// <summary>
        /// i is a receiver position below m_MidiReceiverSize; the four refs receive the command,
        /// channel, on/off value and volume that MidiInProc expects.
        /// </summary>
        public bool GetMessage(int i, ref uint command_mes, ref uint midi_ch, ref uint onoff, ref uint vol)
        {
            return m_MidiReceiver[i].GetMessage(ref command_mes, ref midi_ch, ref onoff, ref vol);
        }

        /// <summary>
        /// Tells MidiTimerTick how many passes to make for receiver i.
        /// </summary>
        public int GetMessageListSize(int i)
        {
            return m_MidiReceiver[i].GetMessageListSize();
        }
    }
}
