using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using NAudio.Wave;
using Xunit;

namespace QMixWPF.Tests
{
    /// <summary>Levels as they reach the outputs of the winmm stand-in (stubs/winmm).</summary>
    public class SoundTests
    {
        /// <summary>
        /// Plays a 0.3 s sine of amplitude 0.5 on the channel and returns the peak that each of its
        /// three outputs (master, G1, G2) played.
        /// </summary>
        private static double[] PlayedPeaks(Sound sound, int ch)
        {
            string wav = TestFiles.WriteWav(Path.Combine(TestFiles.TempDir(), "tone.wav"), 0.3, 0.5);
            string dir = Path.GetFullPath(Environment.GetEnvironmentVariable("WINMM_OUT"));
            Directory.CreateDirectory(dir);
            // The stand-in numbers its outputs from 0 in each run: leave only this play's outputs.
            Array.ForEach(Directory.GetFiles(dir), File.Delete);

            sound.Standby(ch, wav);
            sound.Play(ch);
            var watch = Stopwatch.StartNew();
            while (!sound.IsWaveFinished(ch) && watch.ElapsedMilliseconds < 3000)
            {
                Thread.Sleep(10);
            }
            Thread.Sleep(500);
            sound.Close(ch);

            var outputs = Directory.GetFiles(dir)
                .OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f).Substring("waveout-".Length)))
                .ToArray();
            Assert.Equal(3, outputs.Length);
            return outputs.Select(f =>
            {
                byte[] bytes = File.ReadAllBytes(f);
                Assert.True(bytes.Length >= 44100 * 8 * 3 / 10);
                double peak = 0;
                for (int i = 0; i + 4 <= bytes.Length; i += 4)
                {
                    peak = Math.Max(peak, Math.Abs(BitConverter.ToSingle(bytes, i)));
                }
                return peak;
            }).ToArray();
        }

        [Fact]
        public void MasterGroupCrossAndChannelGaugesSetTheLevelsPlayed()
        {
            var sound = new Sound();
            sound.Initialize();
            sound.m_MasterVolume = 8;
            sound.m_GroupVolume[1] = 5;
            sound.m_MemberGroup[1] = 2;     // G1
            sound.m_Output[1] = true;
            sound.m_CrossVolume = 5;
            sound.m_MemberCross[1] = 2;     // Y side
            sound.m_ChVolume[1] = 10;

            double[] peaks = PlayedPeaks(sound, 1);

            // Channel 10 on the Y side at cross 5 gives 0.5; with G1 at 5 linked to the master,
            // the master gets (0.5 + 0.5 * 0.5) * 0.8 = 0.6, which the default curve keeps, so the
            // gain is 0.6 * 0.6. G1 gets 0.5 * 0.5 = 0.25, gain 0.25 * 0.25; G2 nothing.
            Assert.Equal(0.5 * 0.36, peaks[0], 0.004);
            Assert.Equal(0.5 * 0.0625, peaks[1], 0.002);
            Assert.Equal(0, peaks[2]);
        }

        [Fact]
        public void SettingParamSetsTheFadeCurve()
        {
            var sound = new Sound();
            sound.Initialize();
            sound.m_MasterVolume = 10;
            sound.m_ChVolume[2] = 5;
            sound.SetSettingParam(1, 0.05, 8, 0.3);

            double[] peaks = PlayedPeaks(sound, 2);

            // Level 0.5 lies between the knees 0.1 and 0.8: (0.4 / 0.7) * 0.25 + 0.05.
            double curve = 0.4 / 0.7 * 0.25 + 0.05;
            Assert.Equal(0.5 * curve * 0.5, peaks[0], 0.002);
        }

        [Fact]
        public void DecodeOggWritesAWavOfTheWholeStream()
        {
            var decode = new Decode();
            decode.DecodeOgg(Path.Combine(AppContext.BaseDirectory, "data", "tone.ogg"));

            Assert.True(decode.IsCompleted);
            Assert.EndsWith(".wav", decode.destfilename);
            byte[] head = File.ReadAllBytes(decode.destfilename);
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(head, 0, 4));
            Assert.Equal(head.Length - 8, BitConverter.ToInt32(head, 4));
            using (var reader = new WaveFileReader(decode.destfilename))
            {
                Assert.Equal(WaveFormatEncoding.Pcm, reader.WaveFormat.Encoding);
                Assert.Equal(2, reader.WaveFormat.Channels);
                Assert.Equal(22050, reader.WaveFormat.SampleRate);
                Assert.Equal(16, reader.WaveFormat.BitsPerSample);
                Assert.Equal(88200, reader.WaveFormat.AverageBytesPerSecond);
                Assert.Equal(11025 * 4, reader.Length);
                Assert.Equal(head.Length - 46, reader.Length);
            }
            File.Delete(decode.destfilename);
        }
    }
}
