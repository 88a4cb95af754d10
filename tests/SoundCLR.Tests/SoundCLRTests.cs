using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using NAudio.Wave;
using SoundCLR;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoundCLR.Tests
{
    public class SoundCLRTests
    {
        /// <summary>
        /// Writes a 16 bit stereo 44100 Hz sine of amplitude 0.5 into a new temp folder, writing
        /// each sample twice, once for each channel; 0.5 s gives 22050 frames.
        /// </summary>
        private static string WriteWav(double seconds)
        {
            string dir = Path.Combine(Path.GetTempPath(), "soundclr_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "tone.wav");
            var format = new WaveFormat(44100, 16, 2);
            using (var writer = new WaveFileWriter(path, format))
            {
                for (int i = 0; i < (int)(format.SampleRate * seconds); i++)
                {
                    float v = (float)(0.5 * Math.Sin(2 * Math.PI * 440 * i / format.SampleRate));
                    writer.WriteSample(v);
                    writer.WriteSample(v);
                }
            }
            return path;
        }

        /// <summary>
        /// Starts the channel and polls every 10 ms until it reports finished or 5 s pass,
        /// asserting nothing, so callers check the outcome.
        /// </summary>
        private static void PlayToEnd(AudioCLI audio, int ch)
        {
            var watch = Stopwatch.StartNew();
            audio.Start(ch);
            while (!audio.IsWaveFinished(ch) && watch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void OpenedWaveReportsItsSizeAndFinishesAfterPlaying()
        {
            using var audio = new AudioCLI();
            Assert.True(audio.Open(1, WriteWav(0.5)));
            // The expected size is 44100 * 2 * 4 / 2 = 176400, which is 22050 frames at 8 bytes
            // each.
            Assert.Equal((uint)(44100 * 2 * 4 / 2), audio.GetWaveDataSize(1));
            Assert.False(audio.IsWaveFinished(1));

            var watch = Stopwatch.StartNew();
            PlayToEnd(audio, 1);

            Assert.True(audio.IsWaveFinished(1));
            // The 0.5 s tone must take at least 250 ms and end within 2 s.
            Assert.InRange(watch.ElapsedMilliseconds, 250, 2000);
            Assert.Null(audio.GetErrorMessage());
        }

        [Fact]
        public void OpenOfAMissingFileFailsWithItsReason()
        {
            using var audio = new AudioCLI();
            string missing = Path.Combine(Path.GetTempPath(), "no-such-cue.wav");

            // A missing file makes Open return false, and the error message names the file until
            // ClearErrorMessage is called.
            Assert.False(audio.Open(2, missing));
            Assert.Contains("no-such-cue.wav", audio.GetErrorMessage());
            audio.ClearErrorMessage();
            Assert.Null(audio.GetErrorMessage());
        }

        [Fact]
        public void VolumeOnGroupZeroScalesWhatItsOutputPlays()
        {
            string dir = Path.GetFullPath(Environment.GetEnvironmentVariable("WINMM_OUT"));
            Directory.CreateDirectory(dir);
            // The stand-in numbers its outputs from 0 in each run: leave only this play's outputs.
            Array.ForEach(Directory.GetFiles(dir), File.Delete);

            using (var audio = new AudioCLI())
            {
                Assert.True(audio.Open(3, WriteWav(0.3)));
                // Sets group 0 of channel 3 to level 0.5, leaving group 1 at full level.
                audio.Volume(3, 0, 0.5f, 0);
                PlayToEnd(audio, 3);
                // Waits past the finished flag before the player is disposed at the end of the
                // using block.
                Thread.Sleep(500);
            }

            // Sorts the files by the number after "waveout-" so that waveout-10 follows waveout-2.
            // Each file is read as 32 bit floats, and its peak is the largest absolute sample.
            double[] peaks = Directory.GetFiles(dir)
                .OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f).Substring("waveout-".Length)))
                .Select(f =>
                {
                    byte[] bytes = File.ReadAllBytes(f);
                    return Enumerable.Range(0, bytes.Length / 4).Max(i => Math.Abs(BitConverter.ToSingle(bytes, i * 4)));
                }).Select(p => (double)p).ToArray();
            Assert.Equal(3, peaks.Length);
            // Level 0.5 on the default fade curve stays 0.5, so group 0 plays at 0.5 * 0.5; group 1
            // keeps full level.
            Assert.Equal(0.5 * 0.25, peaks[0], 0.003);
            Assert.Equal(0.5, peaks[1], 0.003);
        }

        [Fact]
        public void MidiMessagesComeOutAsCommandsInOrder()
        {
            // START, Note On on MIDI channel 2, CC 8 (pan) 64 on MIDI channel 1.
            File.WriteAllBytes(Environment.GetEnvironmentVariable("WINMM_MIDI_IN"),
                new byte[] { 0xFA, 0x91, 60, 90, 0xB0, 8, 64 });
            using var midi = new CMidiCtrl();
            midi.Start(0);

            var watch = Stopwatch.StartNew();
            while (midi.GetMessageListSize(0) < 3 && watch.ElapsedMilliseconds < 3000)
            {
                Thread.Sleep(5);
            }
            Assert.Equal(3, midi.GetMessageListSize(0));

            // Each GetMessage call takes one message off the queue, so two reads leave one, and it
            // returns false once the queue is empty.
            uint command = 0, vol = 0;
            int ch = 0, onoff = 0;
            Assert.True(midi.GetMessage(0, ref command, ref ch, ref onoff, ref vol));
            // START (0xFA) gives command 1; Note On 0x91 gives command 18 on channel 1 with
            // velocity 90; CC 8 from 0xB0 gives command 12 on channel 0 with value 64.
            Assert.Equal((1u, 0, 0u), (command, ch, vol));
            Assert.True(midi.GetMessage(0, ref command, ref ch, ref onoff, ref vol));
            Assert.Equal((18u, 1, 90u), (command, ch, vol));
            Assert.Equal(1, midi.GetMessageListSize(0));
            Assert.True(midi.GetMessage(0, ref command, ref ch, ref onoff, ref vol));
            Assert.Equal((12u, 0, 64u), (command, ch, vol));
            Assert.False(midi.GetMessage(0, ref command, ref ch, ref onoff, ref vol));
        }
    }
}
