/*
 * Fronts seven playback tracks, numbered 0 to 6, each backed by its own WaveWnd that shares one
 * SoundDevice. Every per-track call indexes the WaveCH array with ch and forwards to that track,
 * so ch must be 0 to 6 or the array access throws. Device lists are read straight from the
 * SoundDevice. Device changes go through SetDeviceInfo followed by CreateSoundDriver, which
 * rebuilds the outputs of every track. SetSettingParam reaches all tracks, and the level meter
 * combines tracks 1 to 6.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Timers;
using Microsoft.WindowsAPICodePack.Dialogs;
using NAudio.Wave;
using NAudio.CoreAudioApi;
using NAudio.Wave.SampleProviders;

namespace QMixWPF
{
    public class Audio
    {
        public SoundDevice soundDevice;
        private WaveWnd[] WaveCH = new WaveWnd[7];

        public Audio(SoundDevice sd)
        {
            soundDevice = sd;
            // Each track gets the device before CreateSoundDriver, because building its outputs
            // reads the device settings from it.
            for (int i = 0; i <= 6; i++)
            {
                WaveWnd wavewindow = new WaveWnd();
                wavewindow.ch = i;
                wavewindow.SetSoundDevice(soundDevice);
                wavewindow.CreateSoundDriver();
                WaveCH[i] = wavewindow;
            }
        }

        /// <summary>
        /// Only records the new settings; outputs that already exist keep their old device until
        /// CreateSoundDriver runs.
        /// </summary>
        public void SetDeviceInfo(int group, int device, int dev_num, bool is_exclusive = false)
        {
            soundDevice.SetDeviceInfo(group, device, dev_num, is_exclusive);
        }

        public void CreateSoundDriver()
        {
            for (int i = 0; i <= 6; i++)
            {
                WaveCH[i].CreateSoundDriver();
            }
        }

        public int GetWaveDeviceSize()
        {
            return soundDevice.driver_names_WAVE.Count;
        }

        public int GetWASAPIDeviceSize()
        {
            return soundDevice.driver_names_WASAPI.Count;
        }

        public string GetWASAPIDeviceName(int n)
        {
            return soundDevice.driver_names_WASAPI[n];
        }

        public int GetASIODeviceSize()
        {
            return soundDevice.driver_names_ASIO.Count;
        }

        public string GetASIODeviceName(int n)
        {
            return soundDevice.driver_names_ASIO[n];
        }

        public void Open(int ch, string fname, SoundSet soundSet)
        {
            WaveCH[ch].Open(fname, soundSet);
        }

        public void ReOpen(int ch)
        {
            WaveCH[ch].ReOpen();
        }

        public void Start(int ch)
        {
            WaveCH[ch].Start();
        }

        public void Pause(int ch)
        {
            WaveCH[ch].Pause();
        }

        public void ReStart(int ch)
        {
            WaveCH[ch].ReStart();
        }

        public void Stop(int ch)
        {
            WaveCH[ch].Stop();
        }

        public void Close(int ch)
        {
            WaveCH[ch].Close();
        }

        /// <summary>
        /// group picks which of the track's three output slots (0 to 2) gets the volume and pan;
        /// mlevel is reshaped by the track's slow-volume curve before use.
        /// </summary>
        public void Volume(int ch, int group, double mlevel, double pan)
        {
            WaveCH[ch].SetVol(group, mlevel, pan);
        }

        /// <summary>
        /// Gauges are on a 0 to 10 scale and each track divides them by 10, so gauge1 = 1.0 with
        /// level1 = 0.1 maps a fader at 0.1 to a curve value of 0.1.
        /// </summary>
        public void SetSettingParam(double gauge1, double level1, double gauge2, double level2)
        {
            for (int i = 0; i <= 6; i++)
            {
                WaveCH[i].m_SlowVolPointLow = gauge1;
                WaveCH[i].m_SlowPointSubstVolLow = level1;
                WaveCH[i].m_SlowVolPointHigh = gauge2;
                WaveCH[i].m_SlowPointSubstVolHigh = level2;
            }
        }

        public long GetPlayPos(int ch, ref int min1, ref int sec1, ref int msec1, ref int min2, ref int sec2, ref int msec2)
        {
            return WaveCH[ch].GetPlayPos(ref min1, ref sec1, ref msec1, ref min2, ref sec2, ref msec2);
        }

        /// <summary>
        /// Byte length of the track's decoded stream, in the same units as the offsets GetPlayPos
        /// returns and SetPlayPos takes.
        /// </summary>
        public long GetWaveDataSize(int ch)
        {
            return WaveCH[ch].dwDataSize;
        }

        public void SetPlayPos(int ch, long pos)
        {
            WaveCH[ch].SetPlayPos(pos);
        }

        public bool IsWaveFinished(int ch)
        {
            return WaveCH[ch].IsWaveFinished();
        }

        /// <summary>
        /// The ref arguments are only scratch for each track's reading and their incoming values
        /// are ignored; the result is the loudest absolute level per side over tracks 1 to 6, with
        /// track 0 never metered. With all tracks idle, both sides come back 0.
        /// </summary>
        public void GetSoundLevel(ref double Llevel, ref double Rlevel)
        {
            double l = 0;
            double r = 0;
            for (int i = 1; i <= 6; i++)
            {
                WaveCH[i].GetWaveLevel(ref Llevel, ref Rlevel);
                l = Math.Max(l, Math.Abs(Llevel));
                r = Math.Max(r, Math.Abs(Rlevel));
            }
            Llevel = l;
            Rlevel = r;
        }

        /// <summary>
        /// All four outputs are 0 when the track has no open reader, which lets callers tell an
        /// empty track.
        /// </summary>
        public void GetFormatParameter(int ch, ref int channels, ref int sample, ref int bit, ref int align)
        {
            WaveFormat? waveFormat = WaveCH[ch].GetWaveFormat();
            if (waveFormat is null)
            {
                channels = 0;
                sample = 0;
                bit = 0;
                align = 0;
            }
            else
            {
                channels = waveFormat.Channels;
                sample = waveFormat.SampleRate;
                bit = waveFormat.BitsPerSample;
                align = waveFormat.BlockAlign;
            }
        }
    }
}
