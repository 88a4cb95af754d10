using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using QMixWPF;

/// <summary>
/// The native CAudio block (40208 bytes, from Module1.@new): a handle to the mixer's Audio, with
/// what its calls hand back to AudioCLI.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 40208)]
internal unsafe struct CAudio
{
    public IntPtr audio;            // GCHandle of the QMixWPF.Audio
    public IntPtr strings;          // GCHandle of the List<IntPtr> of the strings handed out
    public sbyte* error;            // message of the last call that failed, or null
    public fixed byte format[40];   // the WAVEFORMATEXTENSIBLE that GetWASAPIDriverFormat hands out
}

/// <summary>
/// The native CMidiDevice block (409708 bytes): a handle to the mixer's MidiDevice, and the device
/// id that CMidiCtrl.Start writes at byte 92.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 409708)]
internal struct CMidiDevice
{
    [FieldOffset(0)] public IntPtr device;     // GCHandle of the QMixWPF.MidiDevice
    [FieldOffset(92)] public int deviceID;
}

/// <summary>The Windows MIDIINCAPSW structure (76 bytes), which CMidiCtrl only frees.</summary>
[StructLayout(LayoutKind.Sequential, Size = 76)]
internal struct tagMIDIINCAPSW
{
}

/// <summary>The Windows window handle type.</summary>
internal struct HWND__
{
    public int unused;
}

/// <summary>
/// The native half of SoundCLR: AudioCLI's calls go to the mixer's Audio and SoundDevice,
/// CMidiCtrl's to its MidiDevice, and the memory functions to .NET's native memory.
/// </summary>
internal static unsafe class Module1
{
    // ------------------------------------------------------------------ memory

    public static void* @new(uint size) => NativeMemory.Alloc(size);

    public static void delete(void* p, uint size) => NativeMemory.Free(p);

    public static void free(void* p) => NativeMemory.Free(p);

    public static void* realloc(void* p, uint size) => NativeMemory.Realloc(p, size);

    public static void agt(void* p) => NativeMemory.Free(p);

    public static void __ExceptionPtrCopy(void* dest, void* src) => *(long*)dest = *(long*)src;

    public static void __ExceptionPtrDestroy(void* p) => *(long*)p = 0;

    // ------------------------------------------------------------------ CAudio

    private static Audio Get(CAudio* a) => (Audio)GCHandle.FromIntPtr(a->audio).Target;

    private static void SetError(CAudio* a, string message)
    {
        wl(a);
        a->error = NewString(message);
    }

    /// <summary>Runs a call on the Audio; a call that throws leaves its message and gives false.</summary>
    private static bool Call(CAudio* a, Action<Audio> action)
    {
        try
        {
            action(Get(a));
            return true;
        }
        catch (Exception ex)
        {
            SetError(a, ex.Message);
            return false;
        }
    }

    /// <summary>A single-byte copy of the string, as new string(sbyte*) reads it back.</summary>
    private static sbyte* NewString(string s)
    {
        byte[] bytes = Encoding.Default.GetBytes(s + "\0");
        byte* p = (byte*)NativeMemory.Alloc((nuint)bytes.Length);
        bytes.CopyTo(new Span<byte>(p, bytes.Length));
        return (sbyte*)p;
    }

    /// <summary>A string handed out to AudioCLI, kept until the CAudio is deleted.</summary>
    private static sbyte* KeepString(CAudio* a, string s)
    {
        sbyte* p = NewString(s);
        ((List<IntPtr>)GCHandle.FromIntPtr(a->strings).Target).Add((IntPtr)p);
        return p;
    }

    /// <summary>Constructor: the mixer's Audio on a SoundDevice of its own.</summary>
    public static CAudio* va(CAudio* a)
    {
        *a = default;
        a->audio = GCHandle.ToIntPtr(GCHandle.Alloc(new Audio(new SoundDevice())));
        a->strings = GCHandle.ToIntPtr(GCHandle.Alloc(new List<IntPtr>()));
        return a;
    }

    /// <summary>Destructor: closes every channel and frees what va and the calls made.</summary>
    public static void DeleteAudio(CAudio* a)
    {
        vu(a);
        GCHandle strings = GCHandle.FromIntPtr(a->strings);
        foreach (IntPtr p in (List<IntPtr>)strings.Target)
        {
            NativeMemory.Free((void*)p);
        }
        strings.Free();
        GCHandle.FromIntPtr(a->audio).Free();
        delete(a, 40208u);
    }

    // NAudio's outputs run their own buffers and callbacks: no window is needed.
    public static void ve(CAudio* a, HWND__* hWnd) { }

    public static void vf(CAudio* a) => Call(a, audio => audio.soundDevice.CreateDriversList());

    public static int vi(CAudio* a) => Get(a).GetWASAPIDeviceSize();

    public static sbyte* vg(CAudio* a, int n) => KeepString(a, Get(a).GetWASAPIDeviceName(n));

    public static sbyte* vh(CAudio* a, int n) => KeepString(a, Get(a).soundDevice.driver_id_WASAPI[n]);

    public static int vp(CAudio* a) => Get(a).GetASIODeviceSize();

    public static sbyte* vq(CAudio* a, int n) => KeepString(a, Get(a).GetASIODeviceName(n));

    /// <summary>The WASAPI device that CreateDrivers chose for the first group that has one.</summary>
    private static MMDevice WASAPIDevice(SoundDevice sd)
    {
        DeviceInfo info = sd.deviceInfo.FirstOrDefault(d => d.device == Const.DEVICE_WASAPI)
            ?? throw new InvalidOperationException("no WASAPI output has been created");
        return sd.GetMMDevice(info.dev_num);
    }

    /// <summary>The format as the WAVEFORMATEXTENSIBLE in the block, or null when it fails.</summary>
    private static byte* Format(CAudio* a, Func<MMDevice, WaveFormat> format)
    {
        byte* result = null;
        Call(a, audio =>
        {
            WaveFormat f = format(WASAPIDevice(audio.soundDevice));
            var ext = f as WaveFormatExtensible ?? new WaveFormatExtensible(f.SampleRate, f.BitsPerSample, f.Channels);
            Marshal.StructureToPtr(ext, (IntPtr)a->format, false);
            result = a->format;
        });
        return result;
    }

    // Shared mode plays at the engine's mix format.
    public static byte* vm(CAudio* a) => Format(a, device => device.AudioClient.MixFormat);

    // Exclusive mode plays at the device's own format.
    public static byte* vn(CAudio* a) => Format(a, device =>
    {
        byte[] blob = (byte[])device.Properties[PropertyKeys.PKEY_AudioEngine_DeviceFormat].Value;
        fixed (byte* p = blob)
        {
            return WaveFormat.MarshalFromPtr((IntPtr)p);
        }
    });

    private static bool CreateDrivers(CAudio* a, int group, int device, int dev_num, List<string> names, bool is_exclusive = false)
    {
        return Call(a, audio =>
        {
            if (names == null || dev_num < 0 || dev_num >= names.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(dev_num), dev_num, "no such driver; EnumSoundDevice lists them");
            }
            audio.SetDeviceInfo(group, device, dev_num, is_exclusive);
            audio.CreateSoundDriver();
        });
    }

    // ASIO: NAudio's AsioOut takes its buffer size and rate from the driver and the file.
    public static bool vj(CAudio* a, int group, int dev_num, int bufsize, int rate, int buf_factor)
    {
        return CreateDrivers(a, group, Const.DEVICE_ASIO, dev_num, Get(a).soundDevice.driver_names_ASIO);
    }

    // WASAPI: NAudio's WasapiOut sets its format from the file when it is opened.
    public static bool vj(CAudio* a, int group, int dev_num, bool is_exclusive, int bufsize, int channels, int rate, int bit)
    {
        return CreateDrivers(a, group, Const.DEVICE_WASAPI, dev_num, Get(a).soundDevice.driver_names_WASAPI, is_exclusive);
    }

    public static bool vj(CAudio* a, int group, char* id)
    {
        List<string> ids = Get(a).soundDevice.driver_id_WASAPI;
        int dev_num = ids?.IndexOf(new string(id)) ?? -1;
        return CreateDrivers(a, group, Const.DEVICE_WASAPI, dev_num, ids);
    }

    /// <summary>Closes every channel and leaves every group with no output.</summary>
    public static void vu(CAudio* a)
    {
        Call(a, audio =>
        {
            for (int ch = 0; ch <= 6; ch++)
            {
                audio.Close(ch);
            }
            for (int group = 0; group < 3; group++)
            {
                audio.SetDeviceInfo(group, Const.DEVICE_DS, 0);
            }
            audio.CreateSoundDriver();
        });
    }

    // The pre-buffer and buffer sizes belong to the native player; NAudio's outputs keep their own.
    public static void vv(CAudio* a, int preBufSize, int BufSize, double gauge1, double level1, double gauge2, double level2)
    {
        Get(a).SetSettingParam(gauge1, level1, gauge2, level2);
    }

    public static bool vw(CAudio* a, int ch, char* fname)
    {
        string name = new string(fname);
        return Call(a, audio => audio.Open(ch, name, null));
    }

    public static void vx(CAudio* a, int ch) => Call(a, audio => audio.Start(ch));

    public static void vy(CAudio* a, int ch) => Call(a, audio => audio.Pause(ch));

    public static void vz(CAudio* a, int ch) => Call(a, audio => audio.ReStart(ch));

    public static void wa(CAudio* a, int ch) => Call(a, audio => audio.Stop(ch));

    public static void wb(CAudio* a, int ch) => Call(a, audio => audio.Close(ch));

    public static bool wc(CAudio* a, int ch) => Get(a).IsWaveFinished(ch);

    public static void wd(CAudio* a, int ch, int group, float volume, float pan) => Call(a, audio => audio.Volume(ch, group, volume, pan));

    public static void wg(CAudio* a, int ch, uint pos) => Call(a, audio => audio.SetPlayPos(ch, pos));

    public static uint wh(CAudio* a, int ch) => (uint)Get(a).GetWaveDataSize(ch);

    // NAudio's outputs fill their own buffers on their own threads: nothing to pump.
    public static void wj(CAudio* a) { }

    public static sbyte* wk(CAudio* a) => a->error;

    public static void wl(CAudio* a)
    {
        if (a->error != null)
        {
            NativeMemory.Free(a->error);
            a->error = null;
        }
    }

    // ------------------------------------------------------------------ CMidiDevice

    private static MidiDevice Get(CMidiDevice* m) => (MidiDevice)GCHandle.FromIntPtr(m->device).Target;

    /// <summary>Constructor: the mixer's MidiDevice.</summary>
    public static CMidiDevice* xu(CMidiDevice* m)
    {
        m->device = GCHandle.ToIntPtr(GCHandle.Alloc(new MidiDevice()));
        return m;
    }

    public static void xx(CMidiDevice* m, bool NoteOn, bool CCSoundOff, bool SysRealMes, bool Stop)
    {
        Get(m).SetAssignFlag(NoteOn, CCSoundOff, SysRealMes, Stop);
    }

    public static void xy(CMidiDevice* m)
    {
        MidiDevice device = Get(m);
        device.deviceID = m->deviceID;
        device.Start();
    }

    public static uint yb(CMidiDevice* m) => (uint)Get(m).GetMessageListSize();

    public static bool yc(CMidiDevice* m, ref uint command_mes, ref int midi_ch, ref int onoff, ref uint vol)
    {
        uint ch = (uint)midi_ch, on = (uint)onoff;
        bool got = Get(m).GetMessage(ref command_mes, ref ch, ref on, ref vol);
        midi_ch = (int)ch;
        onoff = (int)on;
        return got;
    }
}
