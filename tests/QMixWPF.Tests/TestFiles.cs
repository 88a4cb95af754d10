using System;
using System.IO;
using NAudio.Wave;

namespace QMixWPF.Tests
{
    /// <summary>
    /// Files the tests write for the mixer to read. The mixer joins a sheet's folder and file
    /// names with '\', so on Linux a sheet's file stands at that joined name.
    /// </summary>
    internal static class TestFiles
    {
        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "qmix_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A 16 bit stereo 44100 Hz sine of the given length and amplitude.</summary>
        public static string WriteWav(string path, double seconds, double amplitude = 0.5)
        {
            var format = new WaveFormat(44100, 16, 2);
            using (var writer = new WaveFileWriter(path, format))
            {
                int frames = (int)(format.SampleRate * seconds);
                for (int i = 0; i < frames; i++)
                {
                    float v = (float)(amplitude * Math.Sin(2 * Math.PI * 440 * i / format.SampleRate));
                    writer.WriteSample(v);
                    writer.WriteSample(v);
                }
            }
            return path;
        }

        /// <summary>A sound device whose three outputs are "no device".</summary>
        public static SoundDevice NoOutputDevice()
        {
            var sd = new SoundDevice();
            for (int i = 0; i < 3; i++)
            {
                sd.SetDeviceInfo(i, 1, 0);
            }
            return sd;
        }
    }
}
