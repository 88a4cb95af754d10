/*
 * Groups NAudio playback objects: three slots each of SoundDriver, file reader and WaveChannel32,
 * plus a meter reader, a byte buffer and a pan starting at 0.
 */
using NAudio.Wave;
using NAudio.CoreAudioApi;

namespace QMixWPF
{
    public class SoundSet
    {
        public SoundDriver[] soundDrivers = new SoundDriver[3];
        public AudioFileReader[] audio_file_readers = new AudioFileReader[3];
        public WaveChannel32[] wave_channels = new WaveChannel32[3];
        public AudioFileReader meter_reader = null;
        public byte[] audio_buffer = null;

        public float pan = 0;
    }
}
