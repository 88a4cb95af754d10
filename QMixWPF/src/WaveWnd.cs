/*
 * Plays one track through three parallel output slots, opening the same audio file once per slot,
 * and derives position, remaining time, end of play and a level meter from that playback. Open
 * either builds its own outputs and readers or adopts the ones held by a SoundSet, and Close
 * disposes them only in the first case. A 10 ms timer runs between Start and Stop and turns reader
 * 0's current time into a byte offset. GetPlayPos, IsWaveFinished and GetWaveLevel all read that
 * offset, so they only move while the timer runs. A separate reader loads the whole file into
 * memory for metering.
 */
using System;
using System.Timers;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace QMixWPF
{
    public class WaveWnd
    {
        public int ch;//Track#
        private string play_file;//WaveFileName
        public SoundDevice? sound_device;//Sound Device Setting
        /// <summary>
        /// Slot i is built from entry i of the device settings and plays the reader and channel
        /// with the same index.
        /// </summary>
        public SoundDriver?[] soundDrivers = new SoundDriver?[3];//0:本体 1:プレビュー 2:耳管理用
        /// <summary>
        /// True when Open built the outputs and readers itself; Close disposes them only then,
        /// leaving a SoundSet's objects to it.
        /// </summary>
        private bool is_own_driver;
        private AudioFileReader?[] audio_file_readers = new AudioFileReader?[3];
        /// <summary>
        /// Used only to fill audio_buffer; its position after that full read marks where decoded
        /// audio really ends.
        /// </summary>
        private AudioFileReader? meter_reader;
        private byte[]? audio_buffer;
        private WaveChannel32?[] wave_channels = new WaveChannel32?[3];
        private SoundSet? soundSet;
        private float pan;
        System.Timers.Timer? m_Timer = null;//SetTimerで設定
        /// <summary>
        /// Byte offset into reader 0's decoded stream. The timer thread writes it, and the
        /// position, finish and meter methods read it.
        /// </summary>
        private long dwOffSet;
        /// <summary>
        /// Total bytes of the decoded stream; compared with dwOffSet to clamp the position and to
        /// detect the end.
        /// </summary>
        public long dwDataSize;
        private Int32 m_AvgBytePerSec;
        /// <summary>
        /// Where the meter reader's full read stopped, checked alongside TotalTime because the two
        /// can differ.
        /// </summary>
        private TimeSpan real_audio_endtime;

        /// <summary>
        /// Gauge points on a 0 to 10 scale, each paired with the curve value at that fader level;
        /// with these defaults the curve is the identity.
        /// </summary>
        public double m_SlowVolPointHigh = 2.0;
        public double m_SlowPointSubstVolHigh = 0.2;
        public double m_SlowVolPointLow = 1.0;
        public double m_SlowPointSubstVolLow = 0.1;
        private bool is_open;
        private bool is_playing;

        public WaveWnd()
        {
            for (int i = 0; i <= 2; i++)
            {
                soundDrivers[i] = new SoundDriver();
            }
            SetTimer();
        }

        private void SetTimer()
        {
            // The timer is created enabled and stopped at once, so it sits idle until Start;
            // Elapsed runs on a thread-pool thread, not the UI thread.
            m_Timer = new System.Timers.Timer(10.0);
            m_Timer.Elapsed += new ElapsedEventHandler(OnTimedProc);
            m_Timer.AutoReset = true;
            m_Timer.Enabled = true;
            m_Timer.Stop();
        }

        public void SetSoundDevice(SoundDevice sd)
        {
            sound_device = sd;
            for (int i = 0; i <= 2; i++)
            {
                soundDrivers[i].sound_device = sd;
            }
        }

        public void CreateSoundDriver()
        {
            for (int i = 0; i <= 2; i++)
            {
                // Each slot takes the device kind, device number and exclusive flag from its own
                // entry in the device settings.
                int device = sound_device.deviceInfo[i].device;
                int dev_num = sound_device.deviceInfo[i].dev_num;
                bool is_exclusive = sound_device.deviceInfo[i].is_exclusive;
                soundDrivers[i].CreateSoundDriver(device, dev_num, is_exclusive);
            }
        }

        public WaveFormat? GetWaveFormat()
        {
            return audio_file_readers[0]?.WaveFormat;
        }

        public void Open(string fname, SoundSet soundSet)
        {
            play_file = fname;
            // With a SoundSet, the track shares its drivers, readers, channels, meter data and
            // pan; without one, it builds its own and starts centred.
            if (soundSet is not null)
            {
                this.soundSet = soundSet;
                soundDrivers = soundSet.soundDrivers;
                audio_file_readers = soundSet.audio_file_readers;
                wave_channels = soundSet.wave_channels;
                meter_reader = soundSet.meter_reader;
                audio_buffer = soundSet.audio_buffer;
                pan = soundSet.pan;
                is_own_driver = false;
            }
            else
            {
                is_own_driver = true;
                pan = 0;
            }
            // A SoundSet whose first reader is still empty is filled here the same way as an owned
            // track.
            if (is_own_driver || audio_file_readers[0] is null)
            {
                CreateSoundDriver();
                for (int i = 0; i <= 2; i++)
                {
                    SoundDriver soundDriver = soundDrivers[i];
                    // Each slot gets its own reader of the same file, so the three positions are
                    // brought into line only by SetPlayPos.
                    AudioFileReader audio_file_reader = new AudioFileReader(fname);
                    if (i == 0)
                    {
                        // Provisional values, overwritten below from the meter reader once it
                        // exists.
                        m_AvgBytePerSec = audio_file_reader.WaveFormat.AverageBytesPerSecond;
                        dwDataSize = audio_file_reader.Length;
                    }
                    WaveChannel32 wave_channel = new WaveChannel32(audio_file_reader);
                    try
                    {
                        // ASIO takes priority when present. Otherwise the channel goes to WaveOut
                        // and WASAPI, whichever exist, and a slot with no output just holds a
                        // reader that never plays.
                        if (soundDriver.asio_output is not null)
                        {
                            soundDriver.asio_output?.Init(wave_channel);
                        }
                        else
                        {
                            if (soundDriver.wave_output is not null)
                            {
                                soundDriver.wave_output?.Init(wave_channel);
                            }
                            if (soundDriver.wasapi_output is not null)
                            {
                                soundDriver.wasapi_output?.Init(wave_channel);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failing to attach an output shows an error and ends the whole process,
                        // so Open never returns with a half-built slot.
                        System.Windows.MessageBox.Show("出力デバイスへの割り当てに失敗しました。\n" + ex.Message, "エラー", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        System.Environment.Exit(1);
                    }
                    audio_file_readers[i] = audio_file_reader;
                    // The current pan is applied to every slot's channel; later SetPan calls
                    // change one slot only.
                    wave_channel.Pan = pan;
                    wave_channels[i] = wave_channel;
                }
                meter_reader = new AudioFileReader(fname);
                // The whole decoded stream is held in memory, sized by the reader's Length, so
                // GetWaveLevel can index samples by byte offset without touching the playing
                // readers.
                audio_buffer = new byte[meter_reader.Length];
                meter_reader.Read(audio_buffer, 0, audio_buffer.Length);
            }
            // After the full read, CurrentTime shows how far decoding actually got; if it is zero,
            // the declared TotalTime is used instead.
            real_audio_endtime = meter_reader.CurrentTime;
            if (real_audio_endtime == TimeSpan.Zero)
            {
                real_audio_endtime = meter_reader.TotalTime;
            }
            // Position maths uses the meter reader's byte rate and length, which describe the same
            // decoded stream the playing readers produce from the same file.
            m_AvgBytePerSec = meter_reader.WaveFormat.AverageBytesPerSecond;
            dwDataSize = meter_reader.Length;

            is_open = true;
        }

        public void ReOpen()
        {
            Open(play_file, soundSet);
        }

        public void Start()
        {
            // The timer starts first so offsets update as soon as audio begins; an ASIO slot that
            // fails to start reports a message, and the remaining slots still start.
            m_Timer.Start();
            is_playing = true;
            for (int i = 0; i <= 2; i++)
            {
                SoundDriver soundDriver = soundDrivers[i];
                soundDriver.wave_output?.Play();
                soundDriver.wasapi_output?.Play();
                try
                {
                    soundDriver.asio_output?.Play();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("ASIOデバイスが稼働していません。\n" + ex.Message, "エラー", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
        }

        public void Pause()
        {
            // Pause leaves the timer running, so the position keeps being sampled but stays where
            // playback stopped.
            for (int i = 0; i <= 2; i++)
            {
                SoundDriver soundDriver = soundDrivers[i];
                soundDriver.wave_output?.Pause();
                soundDriver.wasapi_output?.Pause();
                soundDriver.asio_output?.Pause();
            }
        }

        public void ReStart()
        {
            Start();
        }

        public void Stop()
        {
            // Stop halts the timer and finally rewinds all readers to byte 0, so a later Start
            // plays from the beginning.
            m_Timer.Stop();
            is_playing = false;
            for (int i = 0; i <= 2; i++)
            {
                SoundDriver soundDriver = soundDrivers[i];
                soundDriver.wave_output?.Stop();
                soundDriver.wasapi_output?.Stop();
                soundDriver.asio_output?.Stop();
            }
            SetPlayPos(0);
        }

        public void Close()
        {
            m_AvgBytePerSec = 0;
            dwDataSize = 0;
            dwOffSet = 0;
            // Shared objects stay open for their SoundSet; only an owned track releases its
            // outputs, readers and channels here.
            if (is_own_driver)
            {
                for (int i = 0; i <= 2; i++)
                {
                    SoundDriver soundDriver = soundDrivers[i];
                    soundDriver.wave_output?.Dispose();
                    soundDriver.wave_output = null;
                    soundDriver.wasapi_output?.Dispose();
                    soundDriver.wasapi_output = null;
                    soundDriver.asio_output?.Dispose();
                    soundDriver.asio_output = null;

                    audio_file_readers[i]?.Dispose();
                    audio_file_readers[i] = null;

                    wave_channels[i]?.Dispose();
                    wave_channels[i] = null;

                    meter_reader?.Dispose();
                    meter_reader = null;
                }
            }

            is_open = false;
        }
        public void SetVol(int group, double level, double pan)
        {
            // The fader level is multiplied by its own curve value, so with the default points the
            // applied volume is level squared: 0.5 gives 0.25, and 0.05 gives 0.0025.
            double mlevel = PrepareSlowLevel(level) * level;
            SetVol(group, mlevel);
            SetPan(group, pan);
        }

        private void SetPan(int group, double pan)
        {
            if (wave_channels is not null && wave_channels[group] is not null)
            {
                // The pan is also kept in this.pan, which GetWaveLevel uses to weight the meter.
                wave_channels[group].Pan = this.pan = (float)pan;
            }
        }

        private void SetVol(int group, double volume)
        {
            if (audio_file_readers is not null && audio_file_readers[group] is not null)
            {
                // Volume is set on the reader, not the channel, so reader 0's Volume is also what
                // the meter reads back.
                audio_file_readers[group].Volume = (float)volume;
            }
        }

        /// <summary>
        /// Piecewise-linear curve through (0,0), (low gauge/10, low level), (high gauge/10, high
        /// level) and (1,1). With high gauge 2.0, high level 0.2 and level 0.5: (0.3 / 0.8) * 0.8 +
        /// 0.2 = 0.5. The segments need the low point below the high point and the high gauge below
        /// 10, otherwise a divisor is zero.
        /// </summary>
        private double PrepareSlowLevel(double level)
        {
            double sslevel;
            double slowH = m_SlowVolPointHigh / 10;
            double slevelH = m_SlowPointSubstVolHigh;
            double slowL = m_SlowVolPointLow / 10;
            double slevelL = m_SlowPointSubstVolLow;
            if (level > slowH)
            {
                sslevel = ((level - slowH) / (1 - slowH)) * (1 - slevelH) + slevelH;
            }
            else if (level > slowL)
            {
                sslevel = ((level - slowL) / (slowH - slowL)) * (slevelH - slevelL) + slevelL;
            }
            else
            {
                sslevel = level / slowL * slevelL;
            }
            return sslevel;
        }

        private void OnTimedProc(Object source, ElapsedEventArgs e)
        {
            // Read once, since Close may clear the slot on another thread.
            AudioFileReader? reader = audio_file_readers?[0];
            if (reader is null)
            {
                dwOffSet = 0;
                return;
            }
            // Example: 2.5 s at 176400 bytes per second gives offset 441000.
            dwOffSet = (long)(reader.CurrentTime.TotalSeconds * m_AvgBytePerSec);
        }

        public long GetPlayPos(ref int min1, ref int sec1, ref int msec1, ref int min2, ref int sec2, ref int msec2)
        {
            // Clamping to the data size keeps the remaining time from going negative.
            long res_offSet = dwOffSet;
            if (dwDataSize < dwOffSet)
            {
                res_offSet = dwDataSize;
            }
            // A zero rate means no file is open (Close resets it), and the rate is the divisor
            // below.
            if (m_AvgBytePerSec == 0)
            {
                min1 = sec1 = msec1 = 0;
                min2 = sec2 = msec2 = 0;
                return 0;
            }

            // At 176400 bytes per second, offset 441000 gives 2500 ms, that is 0 min 2 s 500 ms
            // elapsed; with a data size of 10584000, the remaining 10143000 bytes give 0 min 57 s
            // 500 ms.
            msec1 = (int)(res_offSet * 1000 / m_AvgBytePerSec);
            sec1 = (int)(res_offSet / m_AvgBytePerSec);
            min1 = (int)sec1 / 60;
            sec1 = sec1 % 60;
            msec1 = msec1 % 1000;

            long n = dwDataSize - res_offSet;
            msec2 = (int)(n * 1000 / m_AvgBytePerSec);
            sec2 = (int)(n / m_AvgBytePerSec);
            min2 = (int)sec2 / 60;
            sec2 = sec2 % 60;
            msec2 = msec2 % 1000;

            return res_offSet;
        }

        public void SetPlayPos(long pos)
        {
            // Positions are byte offsets in the decoded stream and go to all three readers so the
            // slots stay aligned; the meter reader is left alone because the meter indexes the
            // in-memory buffer instead.
            if (is_open)
            {
                for (int i = 0; i <= 2; i++)
                {
                    AudioFileReader? audio_file_reader = audio_file_readers[i];
                    if (audio_file_reader is not null)
                    {
                        audio_file_reader.Position = pos;
                    }
                }
            }
        }

        public bool IsWaveFinished()
        {
            // Any one of three signs counts as finished: the sampled offset equals the size, or
            // reader 0 is at its declared end, or it is at the point where the meter read actually
            // stopped.
            if (dwOffSet == dwDataSize
                || audio_file_readers[0].CurrentTime >= audio_file_readers[0].TotalTime
                || audio_file_readers[0].CurrentTime >= real_audio_endtime)
            {
                return true;
            }
            return false;
        }

        public void GetWaveLevel(ref double levelL, ref double levelR)
        {
            // The meter reads 0 when nothing is loaded, when playback is stopped, or when the
            // track has ended.
            if (meter_reader is null || !is_playing || IsWaveFinished())
            {
                levelL = 0;
                levelR = 0;
                return;
            }

            int n = meter_reader.BlockAlign;
            // The offset is rounded down to a whole frame. The right sample sits half a frame
            // later in stereo; mono meters its one sample on both sides.
            int offSet = (int)(dwOffSet / n) * n;
            int offSetR = meter_reader.WaveFormat.Channels > 1 ? offSet + (n / 2) : offSet;
            // Near the end a whole frame may not fit in the buffer, and that reads as silence.
            if (offSet + n > audio_buffer.Length)
            {
                levelL = 0;
                levelR = 0;
                return;
            }

            float smp1 = 0, smp2 = 0;
            int bit = meter_reader.WaveFormat.BitsPerSample;
            // 8-bit samples are unsigned around 128, 16-bit samples are signed and scaled by
            // 32768, and 32-bit samples are read as floats unchanged; any other depth leaves both
            // samples at 0.
            switch (bit)
            {
                case 8:
                    smp1 = (float)(audio_buffer[offSet] - 128) / 128;
                    smp2 = (float)(audio_buffer[offSetR] - 128) / 128;
                    break;
                case 16:
                    smp1 = (float)(BitConverter.ToInt16(audio_buffer, offSet)) / 32768;
                    smp2 = (float)(BitConverter.ToInt16(audio_buffer, offSetR)) / 32768;
                    break;
                case 32:
                    smp1 = (float)(BitConverter.ToSingle(audio_buffer, offSet));
                    smp2 = (float)(BitConverter.ToSingle(audio_buffer, offSetR));
                    break;
            }
            double vol = 0;
            vol = audio_file_readers[0].Volume;
            // Panning only attenuates the far side: pan 0.5 keeps the right side at full and
            // halves the left, and pan -0.5 does the reverse.
            double ex_pan1 = pan >= 0 ? 1 - pan : 1;
            double ex_pan2 = pan <= 0 ? 1 + pan : 1;
            // Reader 0's volume scales the meter, so the meter follows slot 0's fader.
            levelL = smp1 * vol * ex_pan1;
            levelR = smp2 * vol * ex_pan2;
        }
    }
}
