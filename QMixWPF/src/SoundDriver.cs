using System;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace QMixWPF
{
    public class SoundDriver
    {
        public SoundDevice sound_device;
        public WaveOut? wave_output = null;
        public AsioOut? asio_output = null;
        public WasapiOut? wasapi_output = null;
        public PanningSampleProvider? panner = null;
        
        public SoundDriver()
        {
            
        }

        /// <summary>
        /// Device codes: 0 is WaveOut, 1 is no output, 2 is WASAPI, 3 is ASIO. Previous outputs are
        /// disposed, so their devices are free for the new ones.
        /// </summary>
        public void CreateSoundDriver(int device, int dev_num, bool is_exclusive = false)
        {
            wave_output?.Dispose();
            wasapi_output?.Dispose();
            asio_output?.Dispose();
            wave_output = null;
            wasapi_output = null;
            asio_output = null;
            switch (device)
            {
                case Const.DEVICE_WAVE:
                    wave_output = new WaveOut();
                    wave_output.DeviceNumber = dev_num;
                    break;
                case Const.DEVICE_DS:
                    //No Device
                    break;
                case Const.DEVICE_WASAPI:
                    MMDevice mmdevice = sound_device.GetMMDevice(dev_num);
                    CreateSoundDriverWASAPI(mmdevice, is_exclusive);
                    break;
                case Const.DEVICE_ASIO:
                    string name = "";
                    try
                    {
                        // An unknown ASIO index or a driver that fails to load leaves the ASIO
                        // output null, which makes the track silent on that output.
                        name = sound_device.driver_names_ASIO[dev_num];
                        asio_output = new AsioOut(name);
                    }
                    catch
                    {
                        asio_output = null;
                    }
                    break;
            }
        }
        public void CreateSoundDriverWASAPI(MMDevice mmdevice, bool is_exclusive)
        {
            AudioClientShareMode sharemode = AudioClientShareMode.Shared;
            if (is_exclusive)
            {
                sharemode = AudioClientShareMode.Exclusive;
            }
            try
            {
                // The WASAPI output uses pull mode off and NAudio's default latency of 200 ms, which
                // its polling thread sleeps half of; on failure it stays null and the error goes
                // only to the console.
                wasapi_output = new WasapiOut(mmdevice, sharemode,false,200);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        private PanningSampleProvider PanProvider(WaveFormat waveformat)
        {
            var panProvider =
                new PanningSampleProvider(new VolumeSampleProvider(new BufferedWaveProvider(waveformat).ToSampleProvider()));
            return panProvider;
        }
    }
}
