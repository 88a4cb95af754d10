/*
 * Plays a one-second WAV and a mono WAV through the mixer's Audio, and feeds raw MIDI bytes to
 * MidiDevice through the file named by WINMM_MIDI_IN, checking finish time, metering and the
 * commands produced. Parallel test runs are switched off for the whole assembly, so no two tests
 * use the sound and MIDI devices at once.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using NAudio.Wave;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QMixWPF.Tests
{
    /// <summary>Sound and MIDI through the winmm stand-in (stubs/winmm).</summary>
    public class DeviceTests
    {
        [Fact]
        public void AudioChannelFinishesAfterTheFilesLength()
        {
            string wav = TestFiles.WriteWav(Path.Combine(TestFiles.TempDir(), "cue.wav"), 1.0);
            var audio = new Audio(new SoundDevice());
            audio.Open(1, wav, null);
            // One second of this file is 44100 × 2 × 4 = 352800 bytes of data.
            Assert.Equal(44100 * 2 * 4, audio.GetWaveDataSize(1));

            var watch = Stopwatch.StartNew();
            audio.Start(1);
            Assert.False(audio.IsWaveFinished(1));
            // The 5000 ms cap makes a channel that never finishes fail the asserts below rather
            // than hang the run.
            while (!audio.IsWaveFinished(1) && watch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(10);
            }

            Assert.True(audio.IsWaveFinished(1));
            // The 600–2000 ms range leaves slack on either side of the file's one-second length.
            Assert.InRange(watch.ElapsedMilliseconds, 600, 2000);
            audio.Stop(1);
            audio.Close(1);
        }

        [Fact]
        public void MonoFileMetersItsOneSampleOnBothSides()
        {
            string wav = Path.Combine(TestFiles.TempDir(), "mono.wav");
            using (var writer = new WaveFileWriter(wav, new WaveFormat(44100, 16, 1)))
            {
                for (int i = 0; i < 44100; i++) writer.WriteSample(0.5f);
            }
            var audio = new Audio(new SoundDevice());
            audio.Open(1, wav, null);
            audio.Start(1);
            double left = 0, right = 0;
            // The level is read just after Start. A left level of 0.5 within 0.001 and an equal
            // right level show that the single mono sample is metered on both sides.
            audio.GetSoundLevel(ref left, ref right);
            audio.Stop(1);
            audio.Close(1);

            Assert.Equal(0.5, left, 0.001);
            Assert.Equal(left, right);
        }

        /// <summary>
        /// Polls every 5 ms for up to 3000 ms and returns command, channel, on/off and value as
        /// GetMessage left them, so a message that never comes fails the assert instead of hanging.
        /// </summary>
        internal static uint[] NextMidiCommand(MidiDevice device)
        {
            uint command = 0, ch = 0, onoff = 0, vol = 0;
            var watch = Stopwatch.StartNew();
            while (!device.GetMessage(ref command, ref ch, ref onoff, ref vol) && watch.ElapsedMilliseconds < 3000)
            {
                Thread.Sleep(5);
            }
            return new[] { command, ch, onoff, vol };
        }

        [Fact]
        public void MidiDeviceTurnsMessagesIntoCommands()
        {
            // Note On on MIDI channel 1, CC 7 (volume) 80 on MIDI channel 3, then a key release
            // sent as Note On with velocity 0 on MIDI channel 2.
            File.WriteAllBytes(System.Environment.GetEnvironmentVariable("WINMM_MIDI_IN"),
                new byte[] { 0x90, 60, 100, 0xB2, 7, 80, 0x91, 60, 0 });

            var device = new MidiDevice();
            device.Start();
            // 0x90 60 100 gives command 1 on channel 0. 0xB2 7 80 gives 11 on channel 2, with 80
            // in the value slot. 0x91 60 0 gives 17 on channel 1. The channel is the status byte's
            // low four bits.
            Assert.Equal(new uint[] { 1, 0, 0, 0 }, NextMidiCommand(device));
            Assert.Equal(new uint[] { 11, 2, 0, 80 }, NextMidiCommand(device));
            Assert.Equal(new uint[] { 17, 1, 0, 0 }, NextMidiCommand(device));
            Assert.Equal(0, device.GetMessageListSize());
            device.Close();

            var noteOnOff = new MidiDevice();
            // With SetAssignFlag's first argument false, the first command that comes back is 5
            // rather than the 1 above.
            noteOnOff.SetAssignFlag(false, true, true, true);
            noteOnOff.Start();
            Assert.Equal(new uint[] { 5, 0, 0, 0 }, NextMidiCommand(noteOnOff));
            noteOnOff.Close();
        }
    }
}
