// Stand-in for NAudio 2.2.1's WaveOut, which lives in NAudio.WinForms (not served here). It plays
// through NAudio.WinMM's WaveOutEvent, and reads the wave output devices through WaveInterop.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace NAudio.Wave
{
    public class WaveOut : WaveOutEvent
    {
        public WaveOut()
        {
            DeviceNumber = 0;
            // WaveOutEvent holds a pool thread while it plays, where WaveOut used window messages:
            // one more ready thread for each output, so that outputs played together start together.
            ThreadPool.GetMinThreads(out int workers, out int ports);
            ThreadPool.SetMinThreads(workers + 1, ports);
        }

        public static int DeviceCount => WaveInterop.waveOutGetNumDevs();

        public static WaveOutCapabilities GetCapabilities(int devNumber)
        {
            var caps = new WaveOutCapabilities();
            MmException.Try(WaveInterop.waveOutGetDevCaps((IntPtr)devNumber, out caps, Marshal.SizeOf(caps)), "waveOutGetDevCaps");
            return caps;
        }
    }
}
