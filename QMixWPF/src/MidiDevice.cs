/*
 * Decodes each short MIDI message from an NAudio input into one command code with a channel index
 * and two value slots, and queues it for a polling reader. Start opens the device chosen by
 * deviceID and hooks both driver events. Every received message goes through ReceiveData, which
 * splits the packed bytes and picks a command by status, channel index and the four assign flags,
 * then calls AddMessage. The reader calls GetMessage until it returns false. Close undoes only the
 * steps that Start completed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using NAudio.Midi;

namespace QMixWPF
{
    /// <summary>
    /// Turns raw NAudio MIDI input into a FIFO of numeric commands that the caller drains with
    /// GetMessage. The filter flags pick which command code each incoming message becomes. The
    /// driver's callback thread adds to the FIFO while the caller drains it, so both lock it.
    /// </summary>
    public class MidiDevice
    {
        /// <summary>
        /// Only the index arithmetic in GetMessageListSize and RemoveMessage reads this value;
        /// AddMessage appends without consulting it.
        /// </summary>
        const int MAX_MIDIMESSAGE_NUM = 100 * 1024;

        /// <summary>
        /// Each assign flag chooses between two command codes for one kind of input, and it is read
        /// at decode time, so a change affects only later messages. With this flag true, a 0xFA
        /// Start byte queues ID_MIDI_Q_START; with it false, it queues ID_MIDI_AUTORUN_RUN.
        /// </summary>
        public bool m_Assign_SysRealMes = true;
        /// <summary>
        /// Picks the command for a note-on on channel index 0: Q_START when true, AUTORUN_RUN when
        /// false.
        /// </summary>
        public bool m_Assign_NoteOn = true;
        /// <summary>
        /// Picks the command for a 0xFC Stop byte: ALLSTOP when true, AUTORUN_STOP when false.
        /// </summary>
        public bool m_Assign_Stop = true;
        /// <summary>
        /// Picks the command for controller 120 on any channel: ALLSTOP when true, AUTORUN_STOP
        /// when false.
        /// </summary>
        public bool m_Assign_CCSoundOff = true;

        /// <summary>
        /// Start sets these and Close clears them, so Close calls Stop and Close on midiIn only
        /// after a Start.
        /// </summary>
        private bool m_IsOpend = false;
        private bool m_IsStarted = false;

        /// <summary>
        /// Device index handed to the NAudio MidiIn constructor in Start; it must be set before
        /// Start is called.
        /// </summary>
        public int deviceID;

        MidiIn midiIn;

        /// <summary>
        /// Entries before m_TopIndex have already been read, but they stay in the list until the
        /// last pending entry is read and the list is cleared.
        /// </summary>
        List<MidiParam> m_MessageBuf = new List<MidiParam>();
        /// <summary>
        /// Position of the oldest unread entry, or -1 when nothing is pending; m_EndIndex is the
        /// newest entry's position, or -1. Both return to -1 together when the queue drains.
        /// </summary>
        int m_TopIndex = -1;
        int m_EndIndex = -1;

        public MidiDevice()
        {
        }

        /// <summary>
        /// The parameters come in a different order from the field declarations, and the new values
        /// apply only to messages decoded afterwards.
        /// </summary>
        public void SetAssignFlag(
            bool NoteOn,
            bool CCSoundOff,
            bool SysRealMes,
            bool Stop
            )
        {
            m_Assign_NoteOn = NoteOn;
            m_Assign_CCSoundOff = CCSoundOff;
            m_Assign_SysRealMes = SysRealMes;
            m_Assign_Stop = Stop;
        }
        /// <summary>
        /// Both handlers are attached before input starts, so any message that arrives right after
        /// the start reaches ReceiveData.
        /// </summary>
        public void Start()
        {
            midiIn = new MidiIn(deviceID);
            midiIn.MessageReceived += MidiIn_MessageReceived;
            midiIn.ErrorReceived += MidiIn_ErrorReceived;
            midiIn.Start();

            m_IsOpend = true;
            m_IsStarted = true;
        }

        /// <summary>
        /// Stop comes before Close. With both flags false, as before any Start, nothing is called
        /// and midiIn is never dereferenced.
        /// </summary>
        public void Close()
        {
            if (m_IsStarted)
            {
                midiIn.Stop();
                m_IsStarted = false;
            }
            if (m_IsOpend)
            {
                midiIn.Close();
                m_IsOpend = false;
            }
        }

        /// <summary>
        /// Logs the timestamp, the raw message as eight hex digits and NAudio's parsed event;
        /// nothing is queued for the reader.
        /// </summary>
        private void MidiIn_ErrorReceived(object sender, MidiInMessageEventArgs e)
        {
            Console.WriteLine(String.Format("Time {0} Message 0x{1:X8} Event {2}",
                e.Timestamp, e.RawMessage, e.MidiEvent));
        }

        /// <summary>
        /// Handles MIDI message received by the midi device
        /// </summary>
        private void MidiIn_MessageReceived(object sender, MidiInMessageEventArgs e)
        {
            // The packed short message is turned into an unsigned value so ReceiveData can shift
            // and mask its bytes.
            ReceiveData((uint)e.RawMessage);
        }

        //---------------------------------------------

        [MethodImpl(MethodImplOptions.Synchronized)]
        public int GetMessageListSize()
        {
            // An index of -1 means the queue is empty, so the count is 0.
            if (m_TopIndex < 0)
            {
                return 0;
            }
            if (m_TopIndex > m_EndIndex)
            {
                return MAX_MIDIMESSAGE_NUM - m_EndIndex + m_TopIndex;
            }
            // Pending count for in-range indices; for example, a top of 2 and an end of 4 give 3.
            return m_EndIndex - m_TopIndex + 1;
        }
        /// <summary>
        /// GetMessage and AddMessage take the same instance lock, so the callback thread cannot
        /// append while an entry is being copied out. When this returns false, the ref arguments
        /// keep their earlier values.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool GetMessage(ref uint command_mes, ref uint midi_ch, ref uint onoff, ref uint vol)
        {
            if (m_MessageBuf.Count == 0)
            {
                return false;
            }

            if (m_TopIndex < 0)
            {
                return false;
            }

            // The entry is copied before RemoveMessage runs, because that call may clear the list.
            MidiParam buf = m_MessageBuf[m_TopIndex];
            command_mes = buf.command_mes;
            midi_ch = buf.midi_ch;
            onoff = buf.onoff;
            vol = buf.vol;
            RemoveMessage();
            return true;
        }
        /// <summary>
        /// Optional arguments default to 0, so global commands such as ID_MIDI_REWIND carry channel
        /// 0 and empty value slots.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void AddMessage(
        uint command_mes,
        uint midi_ch = 0,
        uint onoff = 0,
        uint vol = 0
        )
        {
            MidiParam buf = new MidiParam();
            buf.command_mes = command_mes;
            buf.midi_ch = midi_ch;
            buf.onoff = onoff;
            buf.vol = vol;
            m_MessageBuf.Add(buf);
            // Every message is appended to the list, which is emptied once all are read, so
            // m_EndIndex is always its last position.
            m_EndIndex = m_MessageBuf.Count - 1;
            // An append into an empty queue makes the new entry the oldest one too; otherwise only
            // the end index moves.
            if (m_TopIndex < 0)
            {
                m_TopIndex = m_EndIndex;
            }
        }

        /// <summary>
        /// This has no lock attribute of its own. It relies on GetMessage, its only caller, already
        /// holding the instance lock.
        /// </summary>
        private void RemoveMessage()
        {
            MidiParam buf = m_MessageBuf[m_TopIndex];
            if (m_TopIndex == m_EndIndex)
            {
                // Reading the last pending entry empties the list and resets both indices to -1,
                // which later calls take to mean the queue is empty.
                m_MessageBuf.Clear();
                m_TopIndex = m_EndIndex = -1;
            }
            else if (m_TopIndex > m_EndIndex)
            {
                m_TopIndex++;
                if (m_TopIndex > MAX_MIDIMESSAGE_NUM)
                {
                    m_TopIndex = 0;
                }
            }
            else
            {
                // Steps past the read entry without removing it. For example, three adds give a
                // top of 0 and an end of 2; two reads move the top to 1 and then 2, and the third
                // read finds the top equal to the end and clears the list.
                m_TopIndex++;
            }
        }

        /// <summary>
        /// param1 holds the status byte in its low 8 bits, followed by the first and second data
        /// bytes. For example, 0x00643C91 gives data0 0x91 (note-on, channel index 1), data1 0x3C
        /// and data2 0x64.
        /// </summary>
        private void ReceiveData(uint param1)
        {
            uint data0 = param1 & 0xff;
            uint data1 = (param1 >> 8) & 0xff;
            uint data2 = (param1 >> 16) & 0xff;

            // The system real-time Start, Continue and Stop bytes have no channel. Each one queues
            // a global command with channel 0 and returns.
            switch (data0)
            {
                case 0xfa:      // START
                    if (m_Assign_SysRealMes)
                    {
                        AddMessage(Const.ID_MIDI_Q_START, 0, 0, 0);
                    }
                    else
                    {
                        AddMessage(Const.ID_MIDI_AUTORUN_RUN, 0, 0, 0);
                    }
                    return;
                // Continue always maps to AUTORUN_RUN, because no flag applies to it.
                case 0xfb:      // CONT
                    AddMessage(Const.ID_MIDI_AUTORUN_RUN, 0, 0, 0);
                    return;
                case 0xfc:      // STOP
                    if (m_Assign_Stop)
                    {
                        AddMessage(Const.ID_MIDI_ALLSTOP, 0, 0, 0);
                    }
                    else
                    {
                        AddMessage(Const.ID_MIDI_AUTORUN_STOP, 0, 0, 0);
                    }
                    return;
            }

            // Controllers 120 and 121 are caught here for all 16 channels before the channel
            // split, so they always queue with channel 0.
            if (data0 >> 4 == 0xb)
            {
                if (data1 == 120)
                {
                    if (m_Assign_CCSoundOff)
                    {
                        AddMessage(Const.ID_MIDI_ALLSTOP, 0, 0, 0);
                    }
                    else
                    {
                        AddMessage(Const.ID_MIDI_AUTORUN_STOP, 0, 0, 0);
                    }
                    return;
                }
                if (data1 == 121)
                {
                    AddMessage(Const.ID_MIDI_REWIND, 0, 0, 0);
                    return;
                }
            }
            // The low nibble is the 0-based channel index and the high nibble is the message type.
            // Any other 0xFn byte arrives here with type 0xF, which no case below handles, so it
            // queues nothing.
            uint mm = data0 & 0x0f;
            if (mm > 0xf)
            {
                return;
            }
            uint command = data0 >> 4;
            uint chNo = mm;
            // A note-on with velocity 0 is a key release, handled as a note-off.
            if (command == 0x9 && data2 == 0) command = 0x8;

            // Channel index 0 has its own command set, and any type or controller not listed falls
            // to the final return and queues nothing. This includes note-offs and zero-velocity
            // note-ons.
            if (chNo == 0)
            {
                switch (command)
                {
                    // Polyphonic aftertouch (type 0xA) on channel index 0 is dropped explicitly.
                    case 0xa:
                        return;
                    case 0xb:
                        if (data1 == 120)
                        {
                            if (m_Assign_CCSoundOff)
                            {
                                AddMessage(Const.ID_MIDI_ALLSTOP, chNo, 0, 0);
                            }
                            else
                            {
                                AddMessage(Const.ID_MIDI_AUTORUN_STOP, chNo, 0, 0);
                            }
                            return;
                        }
                        else if (data1 == 96)
                        {
                            // Only a nonzero controller value steps, so a control that sends 127
                            // and then 0 produces a single step.
                            if (data2 > 0)
                            {
                                AddMessage(Const.ID_MIDI_QSHEET_NEXT, chNo, 0, 0);
                            }
                            return;
                        }
                        else if (data1 == 97)
                        {
                            if (data2 > 0)
                            {
                                AddMessage(Const.ID_MIDI_QSHEET_PREV, chNo, 0, 0);
                            }
                            return;
                        }
                        else if (data1 == 0x45)
                        {
                            // The controller value of 0-127 passes unchanged in the onoff slot; it
                            // is not reduced to a boolean.
                            uint onoff = data2;
                            AddMessage(Const.ID_MIDI_CH_FREE, chNo, onoff);
                            return;
                        }
                        else if (data1 == 7)
                        {
                            // Volume (controller 7) and controller 8 queue the same codes here as
                            // on channels 1-15, with the 0-127 value in the vol slot.
                            uint volIndex = data2;
                            AddMessage(Const.ID_MIDI_VOLUME, chNo, 0, volIndex);
                            return;
                        }
                        else if (data1 == 8)
                        {
                            uint panIndex = data2;
                            AddMessage(Const.ID_MIDI_CROSS, chNo, 0, panIndex);
                            return;
                        }
                        break;
                    case 0x9:
                        // Only note-ons with a nonzero velocity reach this case, and neither the
                        // note number nor the velocity is queued.
                        if (m_Assign_NoteOn)
                        {
                            AddMessage(Const.ID_MIDI_Q_START, chNo, 0, 0);
                        }
                        else
                        {
                            AddMessage(Const.ID_MIDI_AUTORUN_RUN, chNo, 0, 0);
                        }
                        return;
                    case 0xc:
                        // The program number in data1 is ignored, and the break leads on to the
                        // return below.
                        AddMessage(Const.ID_MIDI_REWIND, chNo, 0, 0);
                        break;
                }
                return;
            }
            // On channels 1-15, every command carries chNo so the reader can target that channel.
            switch (command)
            {
                case 0xb:
                    if (data1 == 0)
                    {
                        // Controller 0's value passes unchanged in the onoff slot.
                        uint onoff = data2;
                        AddMessage(Const.ID_MIDI_CH_RELATIVE, chNo, onoff);
                        return;
                    }
                    else if (data1 == 7)
                    {
                        uint volIndex = data2;
                        AddMessage(Const.ID_MIDI_VOLUME, chNo, 0, volIndex);
                        return;
                    }
                    else if (data1 == 8)
                    {
                        uint panIndex = data2;
                        AddMessage(Const.ID_MIDI_CROSS, chNo, 0, panIndex);
                        return;
                    }
                    else if (data1 == 0xa)
                    {
                        // Controller 10's value goes into vol for PAN, in the same way that
                        // controllers 7 and 8 feed their codes.
                        uint index = data2;
                        AddMessage(Const.ID_MIDI_PAN, chNo, 0, index);
                        return;
                    }
                    else if (data1 == 96)
                    {
                        // As on channel 0, only a nonzero value of controller 96 steps;
                        // controllers not listed queue nothing.
                        if (data2 > 0)
                        {
                            AddMessage(Const.ID_MIDI_CH_NEXT, chNo, 0, 0);
                        }
                    }
                    break;
                case 0x8:
                    {
                        // A zero velocity here comes from a note-on rewritten above and queues
                        // CH_STOP. A real note-off with a release velocity above 0 queues CH_FOUT.
                        // For example, 0x92 0x3C 0x00 queues CH_STOP for channel index 2.
                        uint velocity = data2;
                        if (velocity > 0)
                        {
                            AddMessage(Const.ID_MIDI_CH_FOUT, chNo, 0, velocity);
                        }
                        else
                        {
                            AddMessage(Const.ID_MIDI_CH_STOP, chNo, 0, velocity);
                        }
                    }
                    break;
                case 0x9:
                    {
                        uint velocity = data2;
                        // For channels 1-15, note-on queues command 18 with the velocity.
                        AddMessage(Const.ID_MIDI_CH_START, chNo, 0, velocity);
                    }
                    break;
                case 0x0c:
                    // Program change steps the channel, and the program number is ignored.
                    AddMessage(Const.ID_MIDI_CH_NEXT, chNo, 0, 0);
                    break;
            }
        }
    }
}
