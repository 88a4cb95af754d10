/*
 * Holds one cue's playback settings and the audio objects that play it through three output slots,
 * indexed 0 to 2. SetSoundDevice hands the same SoundDevice to every slot and then builds each
 * slot's outputs from that device's per-slot settings. AudioOpen needs those outputs, because it
 * only calls Init on outputs that are not null. It opens the file once per slot, fills the meter
 * buffer, and AudioPan later adjusts pan on the channels it stored. AudioClose disposes outputs,
 * readers, channels and the meter reader, so drivers must be created again before the next open.
 * GetAtimeString and SetAtimeString convert m_AutoRunTime between milliseconds and "hh:mm:ss.d"
 * text.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;

using NAudio.Wave;

using Xceed.Wpf.AvalonDock.Layout;

namespace QMixWPF
{
    public class Record
    {
        /// <summary>
        /// NO:
        /// </summary>
        public double m_QNo;

        /// <summary>
        /// タイトル
        /// </summary>
        public string m_Title;

        /// <summary>
        /// 音声ファイルパス
        /// </summary>
        public string m_WaveFilePath;

        /// <summary>
        /// 音声ファイル名
        /// </summary>
        public string m_WaveFileName;

        /// <summary>
        /// 再生用のテンポラリファイル。浮動小数点ではない場合の処理用
        /// </summary>
        public string m_PlayFileName;

        /// <summary>
        /// output CH番号 1~6
        /// </summary>
        public int m_CH = 1;

        /// <summary>
        /// コマンドかどうか。PA音量操作
        /// </summary>
        public bool m_IsContrlCommand;

        /// <summary>
        /// フィーダーフェーダーボリューム(主にPRE仕様)
        /// </summary>
        public double m_FaderLevel = 8.0;

        /// <summary>
        /// PAN(ステレオ)
        /// </summary>
        public double m_Pan;

        /// <summary>
        /// フェードイン時間
        /// </summary>
        public double m_FinTime;

        /// <summary>
        /// フェードアウト時間
        /// </summary>
        public double m_FoutTime;

        /// <summary>
        /// 説明メモ
        /// </summary>
        public string m_Description;

        /// <summary>
        /// Go時の処理開始ディレイ時間ms
        /// </summary>
        public uint m_DelayTime;

        /// <summary>
        /// Q自動走行
        /// </summary>
        public uint m_AutoRunTime;

        /// <summary>
        /// seq送信するかどうか
        /// </summary>
        public bool m_IsSeqIn = true;

        /// <summary>
        /// 出力をするかどうか
        /// </summary>
        public bool m_IsSelOutput;

        /// <summary>
        /// 出力グループチェック ビットごとをグループに対応させる
        /// </summary>
        public uint m_SelGroup;

        /// <summary>
        /// 音のデバイス情報など
        /// </summary>
        public SoundSet m_SoundSet = new SoundSet();

        /// <summary>
        /// 順序テーブルのファイル読み込み順(SPTへのアクセス用)
        /// </summary>
        public int m_Seq;

        /// <summary>
        /// indexByChのファイル順 (QMixConsoleのqNumber指定用)
        /// ★SPTから読んだファイル以外は-1
        /// </summary>
        public int m_IndexByCh;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Record()
        {
            // Slots 0 to 2 are filled here because every method below indexes soundDrivers[di] for
            // those slots without a null check.
            for (int i = 0; i <= 2; i++)
            {
                m_SoundSet.soundDrivers[i] = new SoundDriver();
            }
        }

        /// <summary>
        /// 自動継続の時間(書式化)
        /// </summary>
        /// <returns></returns>
        public string GetAtimeString()
        {
            // Worked example: m_AutoRunTime 3723456 gives dsec 4, total_sec 3723, total_min 62 and
            // total_h 1, so s is 3 and m is 2, giving "01:02:03.4". Milliseconds below a tenth are
            // dropped. Hours are not wrapped, so 100 hours or more print with three or more
            // digits.
            uint dsec = this.m_AutoRunTime % 1000 / 100;
            uint total_sec = this.m_AutoRunTime / 1000;
            uint total_min = total_sec / 60;
            uint total_h = total_min / 60;
            uint s = total_sec % 60;
            uint m = total_min % 60;

            return total_h.ToString("D2") + ":" + m.ToString("D2") + ":" + s.ToString("D2") + "." + dsec.ToString("D1");
        }

        /// <summary>
        /// a時間文字列保存用
        /// </summary>
        /// <param name="time"></param>
        public void SetAtimeString(string time)
        {
            // The value is reset first, so text that makes uint.Parse throw leaves only the part
            // added before the failure. The parts that parse are simply added up.
            this.m_AutoRunTime = 0;
            int sp = time.IndexOf('.');
            if (sp >= 0)
            {
                // 時間
                string str = time.Substring(sp + 1);
                // The digits after '.' are read as a whole number and multiplied by 100, so the
                // single digit that GetAtimeString writes counts tenths: "0.5" adds 500 ms.
                this.m_AutoRunTime = uint.Parse(str) * 100;
                // 残りを。
                time = time.Substring(0, sp);
            }
            sp = time.IndexOf(':');
            // With no colon the text is seconds only: "5.0" gives 500 + 5000 = 5000... more
            // exactly, ".0" adds 0 and "5" adds 5000, for 5000 ms.
            if (sp < 0)
            {
                // 秒だけ
                this.m_AutoRunTime += uint.Parse(time) * 1000;
                return;
            }

            // The leading field is hours when a second colon follows and minutes otherwise. Worked
            // example: "01:02:03.4" gives 400 + 3000 + 120000 + 3600000 = 3723400 ms.
            string first = time.Substring(0, sp);
            time = time.Substring(sp + 1);
            int col = time.IndexOf(':');
            if (col >= 0)
            {
                // 秒
                string sstr = time.Substring(col + 1);
                this.m_AutoRunTime += uint.Parse(sstr) * 1000;
                // min
                string minstr = time.Substring(0, col);
                this.m_AutoRunTime += uint.Parse(minstr) * 60 * 1000;
                // hour
                this.m_AutoRunTime += uint.Parse(first) * 3600 * 1000;
                return;
            }

            // 秒
            this.m_AutoRunTime += uint.Parse(time) * 1000;
            // Two-field form "m:s": "2:30" gives 30000 + 120000 = 150000 ms.
            this.m_AutoRunTime += uint.Parse(first) * 60 * 1000;
        }

        /// <summary>
        /// 出力するグループの名前
        /// </summary>
        /// <returns></returns>
        public string GetGroupString()
        {
            // A record with output turned off gives "". Otherwise each set bit adds its name in
            // the fixed order M, G1, G2, X, Y, ON, joined by commas, so GR_M with GR_X gives
            // "M,X". With output on and no bits set, the result is null rather than "".
            if (this.m_IsSelOutput == false)
            {
                return "";
            }
            string name = null;
            if ((this.m_SelGroup & Const.GR_M) != 0)
            {
                name = "M";
            }
            if ((this.m_SelGroup & Const.GR_G1) != 0)
            {
                if (name == null)
                {
                    name = "G1";
                }
                else
                {
                    name = name + ",G1";
                }
            }
            if ((this.m_SelGroup & Const.GR_G2) != 0)
            {
                if (name == null)
                {
                    name = "G2";
                }
                else
                {
                    name = name + ",G2";
                }
            }
            if ((this.m_SelGroup & Const.GR_X) != 0)
            {
                if (name == null)
                {
                    name = "X";
                }
                else
                {
                    name = name + ",X";
                }
            }
            if ((this.m_SelGroup & Const.GR_Y) != 0)
            {
                if (name == null)
                {
                    name = "Y";
                }
                else
                {
                    name = name + ",Y";
                }
            }
            if ((this.m_SelGroup & Const.GR_ON) != 0)
            {
                if (name == null)
                {
                    name = "ON";
                }
                else
                {
                    name = name + ",ON";
                }
            }
            return name;
        }

        /// <summary>
        /// 再生ファイルの消去(念の為keywordチェック etc.
        /// </summary>
        public void DeletePlayFile()
        {
            if (m_PlayFileName == null)
            {
                return;
            }
            // The source file itself is never deleted. Only a separate play file with a .tmp or
            // .wav extension, in any letter case, is removed. A dot at index 0 does not count as
            // an extension. m_PlayFileName is left set after the delete.
            if (m_PlayFileName != m_WaveFilePath)
            {
                int dot = m_PlayFileName.LastIndexOf('.');
                if (dot > 0)
                {
                    string cmp = m_PlayFileName.Substring(dot + 1);
                    cmp = cmp.ToLower();
                    if (cmp == "tmp" || cmp == "wav")
                    {
                        File.Delete(m_PlayFileName);
                    }
                }
            }
        }

        /// <summary>
        /// AudioFileReader Open デフォルトファイル名
        /// </summary>
        public void AudioOpen()
        {
            // Opens m_PlayFileName, not m_WaveFilePath, so the play file name must be assigned
            // before this call.
            AudioOpen(this.m_PlayFileName);
        }

        /// <summary>
        /// オーディオファイルを開いて、WavChannelに変換する
        /// </summary>
        /// <param name="fname">オーディオファイル名_</param>
        public void AudioOpen(string fname)
        {
            // A missing file returns before anything is opened, which leaves every slot and the
            // meter buffer as they were.
            if (fname == null || fname.Length == 0 || !File.Exists(fname))
            {
                return;
            }
            // 各出力ごとに作成
            for (int di = 0; di <= 2; di++)
            {
                SoundDriver send = this.m_SoundSet.soundDrivers[di];
                // Each slot gets its own reader and WaveChannel32, so the three outputs read their
                // positions independently and are not sharing one stream.
                AudioFileReader audioFile = new AudioFileReader(fname);
                WaveChannel32 waveChannel32 = new WaveChannel32(audioFile);
                waveChannel32.Pan = (float)this.m_Pan;
                try
                {
                    // Any output of the slot that is not null receives the same channel. If the
                    // slot has no outputs, the reader and channel are still stored.
                    if (send.wave_output != null) send.wave_output.Init(waveChannel32);
                    if (send.wasapi_output != null) send.wasapi_output.Init(waveChannel32);
                    if (send.asio_output != null) send.asio_output.Init(waveChannel32);

                    // Stored only when Init succeeds; after a failure the reader and channel for
                    // that output are disposed, and that slot stays as it was.
                    this.m_SoundSet.audio_file_readers[di] = audioFile;
                    this.m_SoundSet.wave_channels[di] = waveChannel32;
                }
                catch (System.Exception)
                {
                    waveChannel32.Dispose();
                    audioFile.Dispose();
                    continue;
                }
            }

            // メーター用のリーダー。
            this.m_SoundSet.meter_reader = new AudioFileReader(fname);
            // The meter reader is read whole into memory, sized by AudioFileReader.Length, which
            // counts decoded 32-bit float bytes. One minute of 44.1 kHz stereo is 60 × 44100 × 2 ×
            // 4 = 21,168,000 bytes.
            this.m_SoundSet.audio_buffer = new byte[this.m_SoundSet.meter_reader.Length];
            this.m_SoundSet.meter_reader.Read(this.m_SoundSet.audio_buffer, 0, this.m_SoundSet.audio_buffer.Length);

            // 保持だけしておく。
            this.m_SoundSet.pan = (float)this.m_Pan;
        }

        /// <summary>
        /// サウンドデバイスの状態をセット。
        /// </summary>
        /// <param name="sd"></param>
        public void SetSoundDevice(SoundDevice sd)
        {
            for (int di = 0; di <= 2; di++)
            {
                // The same SoundDevice object is shared by all three slots before their drivers
                // are built from it.
                this.m_SoundSet.soundDrivers[di].sound_device = sd;
            }

            CreateSoundDriver(sd);
        }

        /// <summary>
        /// サウンドドライバーを作成。
        /// </summary>
        /// <param name="sd"></param>
        public void CreateSoundDriver(SoundDevice sd)
        {
            for (int di = 0; di <= 2; di++)
            {
                SoundDriver soundDriver = this.m_SoundSet.soundDrivers[di];
                // Slot di reads deviceInfo[di], so the device must provide at least three entries.
                // Each entry supplies the device type, the device number and the WASAPI exclusive
                // flag.
                int select_device_type = sd.deviceInfo[di].device;
                int dev_num = sd.deviceInfo[di].dev_num;
                bool is_exclusive = sd.deviceInfo[di].is_exclusive;
                soundDriver.CreateSoundDriver(select_device_type, dev_num, is_exclusive);
            }
        }

        /// <summary>
        /// 音声ファイルを閉じる
        /// </summary>
        public void AudioClose()
        {
            for (int di = 0; di <= 2; di++)
            {
                SoundDriver send = this.m_SoundSet.soundDrivers[di];
                // Outputs are disposed and set to null before the readers and channels that feed
                // them. Because of the nulls, a later AudioOpen leaves outputs uninitialised until
                // CreateSoundDriver runs again.
                if (send.wave_output != null)
                {
                    send.wave_output.Dispose();
                    send.wave_output = null;
                }
                if (send.wasapi_output != null)
                {
                    send.wasapi_output.Dispose();
                    send.wasapi_output = null;
                }
                if (send.asio_output != null)
                {
                    send.asio_output.Dispose();
                    send.asio_output = null;
                }

                if (this.m_SoundSet.audio_file_readers[di] != null)
                {
                    this.m_SoundSet.audio_file_readers[di].Dispose();
                    this.m_SoundSet.audio_file_readers[di] = null;
                }

                if (this.m_SoundSet.wave_channels[di] != null)
                {
                    this.m_SoundSet.wave_channels[di].Dispose();
                    this.m_SoundSet.wave_channels[di] = null;
                }
            }
            // audio_buffer is not cleared here; only the meter reader is released.
            if (this.m_SoundSet.meter_reader != null)
            {
                this.m_SoundSet.meter_reader.Dispose();
                this.m_SoundSet.meter_reader = null;
            }
        }

        /// <summary>
        /// pan操作
        /// </summary>
        public void AudioPan()
        {
            for (int di = 0; di <= 2; di++)
            {
                // Only channels that AudioOpen stored are updated. m_SoundSet.pan keeps the value
                // it had at open time.
                if (this.m_SoundSet.wave_channels[di] != null)
                {
                    this.m_SoundSet.wave_channels[di].Pan = (float)this.m_Pan;
                }
            }
        }
    }
}
