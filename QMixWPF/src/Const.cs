/*
 * Holds shared compile-time constants: name and version strings, audio device kinds, size and
 * channel limits, level and volume ranges, fader target flags, keyword strings for sound commands,
 * and MIDI control IDs.
 */
using System;

namespace QMixWPF
{
    class Const
    {
        public const string Version = "9.2";
        public const string Company = "Rendaro";
        public const string Product = "QMix";
        public const string MidiVersion = "9.2";

        /// <summary>
        /// -1 stands for no device; the real device kinds are numbered 0 to 3.
        /// </summary>
        public const int DEVICE_NON = -1;
        public const int DEVICE_WAVE = 0;
        public const int DEVICE_DS = 1;
        public const int DEVICE_WASAPI = 2;
        public const int DEVICE_ASIO = 3;

        public const int MAX_FILENAME_SIZE = 128;
        public const int MAX_CH = 6;
        public const int MAX_GR = 2;
        public const int MAX_FD = 8;

        public const uint MAX_LEVEL = 65535; // 0～65535
        public const double MAX_VOL = 10.0;

        public const int FADER_CROSS = -1;
        public const uint CROSS_X = 1;
        public const uint CROSS_Y = 2;

        /// <summary>
        /// CH_BGM has the same value as MAX_CH, and the two group faders take the next two values,
        /// 7 and 8.
        /// </summary>
        public const int CH_BGM = 6;
        public const int FD_GR1 = 7;
        public const int FD_GR2 = 8;

        public const int MAX_MIDI_CH = 15;
        public const int MAX_MIDI_GAUGE = 127;
        /// <summary>
        /// A centre of 64 plus or minus MAX_MIDI_PAN (63) gives 1 to 127, the same top as
        /// MAX_MIDI_GAUGE.
        /// </summary>
        public const int MIDI_PAN_CENTER = 64;
        public const int MAX_MIDI_PAN = 63;

        public const int TIMER_RES = 10;
        public const int FADER_DISP_STEP = 10;  //フェーダーを1/10sec間隔で表示

        public const uint TIME_ONESHOT  = 0;
        public const uint TIME_PERIODIC = 1;

        public const int FILE_BUFF_MAX = 2500;

        // 音源処理キーワード
        public const string KEY_STOP = "STOP";
        public const string KEY_FIN = "FIN";
        public const string KEY_FOUT = "FOUT";
        public const string KEY_FUP = "FUP";
        public const string KEY_FDOWN = "FDOWN";
        public const string KEY_PAUSE = "PAUSE";
        public const string KEY_CONT = "CONT";

        public const string KEY_DOWN = "DOWN";
        public const string KEY_UP = "UP";

        // フェーダー対象
        public const uint GR_NON = 0x0000;
        /// <summary>
        /// Each target is a single distinct bit, so several can be combined with OR and tested with
        /// AND; GR_NON is the empty set.
        /// </summary>
        public const uint GR_M = 0x0001;
        public const uint GR_G1 = 0x0002;
        public const uint GR_G2 = 0x0004;
        public const uint GR_X = 0x0010;
        public const uint GR_Y = 0x0020;
        public const uint GR_ON = 0x0100;

        public const uint MIDI_CALLBACK_FUNCTION = 0x00030000;

        // MIDIコントロールID
        public const uint ID_MIDI_Q_START = 1;
        public const uint ID_MIDI_ALLSTOP = 2;
        public const uint ID_MIDI_REWIND = 3;

        public const uint ID_MIDI_AUTORUN_ZERO = 4;
        public const uint ID_MIDI_AUTORUN_RUN = 5;
        public const uint ID_MIDI_AUTORUN_RESTART = 6;
        public const uint ID_MIDI_AUTORUN_STOP = 7;

        public const uint ID_MIDI_QSHEET_NEXT = 8;
        public const uint ID_MIDI_QSHEET_PREV = 9;

        public const uint ID_MIDI_CH_FREE = 10;
        public const uint ID_MIDI_VOLUME = 11;
        public const uint ID_MIDI_CROSS = 12;
        public const uint ID_MIDI_CH_RELATIVE = 13;

        public const uint ID_MIDI_PAN = 14;
        public const uint ID_MIDI_CH_NEXT = 15;
        public const uint ID_MIDI_CH_FOUT = 16;
        public const uint ID_MIDI_CH_STOP = 17;
        public const uint ID_MIDI_CH_START = 18;

        /// <summary>
        /// 0x19000 is 102400 in decimal.
        /// </summary>
        public const int MAX_MIDI_BUF = 0x19000;
    }
}
