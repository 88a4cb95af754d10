/*
 * Wraps native audio and MIDI objects for managed callers by forwarding each call, with the stored
 * native pointer first, to Module1 functions. CMidiCtrl keeps a native pointer array that grows by
 * one device per Start call, plus a capability buffer that ReleaseDrivers frees. AudioCLI builds
 * one native object in its constructor and hands it to every call. String arguments are copied to
 * unmanaged UTF-16 memory by context_node_wchar for the span of a single call, and returned native
 * strings are copied into managed strings. The remaining types support module loading: exceptions
 * that carry a nested exception, and a lock-guarded stack of handlers run when the application
 * domain unloads or the process exits.
 */
using fastcall = System.Runtime.CompilerServices.CallConvFastcall;
using cdecl = System.Runtime.CompilerServices.CallConvCdecl;
using stdcall = System.Runtime.CompilerServices.CallConvStdcall;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Xml.Serialization;
using msclr.interop;

namespace SoundCLR
{
	public delegate void MessageEventHandler(object source, EventArgs e);

	/// <summary>SoundCLR.CMidiCtrl</summary>
	public class CMidiCtrl: IDisposable
	{
		/// <summary>
		/// Entry count of m_MidiDrivers; ReleaseDrivers resets it to zero when it frees that
		/// buffer.
		/// </summary>
		public int m_MidiDriverSize;

		/// <summary>
		/// Count of device pointers in m_MidiReceiver; each Start adds one, and valid indexes for
		/// GetMessage run from 0 to this value minus one.
		/// </summary>
		public int m_MidiReceiverSize;

		/// <summary>
		/// The four assign flags default to true and are read only by Start, so a change through
		/// SetAssignFlag affects only devices started afterwards.
		/// </summary>
		private bool m_Assign_NoteOn;

		private bool m_Assign_CCSoundOff;

		private bool m_Assign_SysRealMes;

		private bool m_Assign_Stop;

		/// <summary>
		/// Native buffer released with Module1.free; null whenever nothing is held.
		/// </summary>
		private unsafe tagMIDIINCAPSW* m_MidiDrivers;

		/// <summary>
		/// Native array of device pointers in start order, grown by one slot per Start through
		/// realloc; its index is the i taken by GetMessage and GetMessageListSize.
		/// </summary>
		private unsafe CMidiDevice** m_MidiReceiver;

		/// <summary>SoundCLR.CMidiCtrl.CMidiCtrl()</summary>
		public unsafe CMidiCtrl()
		{
			// Both buffers start null and both counts at zero, so the first realloc in Start
			// receives a null pointer and ReleaseDrivers has nothing to free.
			m_MidiDriverSize = 0;
			m_MidiReceiverSize = 0;
			m_Assign_NoteOn = true;
			m_Assign_CCSoundOff = true;
			m_Assign_SysRealMes = true;
			m_Assign_Stop = true;
			m_MidiDrivers = null;
			m_MidiReceiver = null;
		}

		private void OnDispose()
		{
			ReleaseDrivers();
		}

		private void OnFinalize()
		{
			Dispose();
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Explicit disposal takes the OnDispose path, which frees the capability buffer;
			// otherwise the OnFinalize path is taken.
			if (disposing)
			{
				OnDispose();
			}
			else
			{
				OnFinalize();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// After explicit release the finalizer no longer needs to run for this object.
			GC.SuppressFinalize(this);
		}

		/// <summary>SoundCLR.CMidiCtrl.ReleaseDrivers()</summary>
		public unsafe void ReleaseDrivers()
		{
			// The buffer is freed only when present and the field is cleared afterwards, so a
			// second call frees nothing twice; the count is reset either way.
			tagMIDIINCAPSW* val = m_MidiDrivers;
			if (val != null)
			{
				Module1.free(val);
				m_MidiDrivers = null;
			}
			m_MidiDriverSize = 0;
		}

		/// <summary>SoundCLR.CMidiCtrl.SetAssignFlag(System.Boolean,System.Boolean,System.Boolean,System.Boolean)</summary>
		public void SetAssignFlag([MarshalAs(UnmanagedType.U1)] bool NoteOn, [MarshalAs(UnmanagedType.U1)] bool CCSoundOff, [MarshalAs(UnmanagedType.U1)] bool SysRealMes, [MarshalAs(UnmanagedType.U1)] bool Stop)
		{
			m_Assign_NoteOn = NoteOn;
			m_Assign_CCSoundOff = CCSoundOff;
			m_Assign_SysRealMes = SysRealMes;
			m_Assign_Stop = Stop;
		}

		/// <summary>SoundCLR.CMidiCtrl.Start(System.Int32)</summary>
		public unsafe void Start(int devID)
		{
			// Raw memory is allocated first and then initialised by Module1.xu; if that throws,
			// the block is deleted with the same byte size and the exception is rethrown.
			CMidiDevice* val = (CMidiDevice*)Module1.@new(409708u);
			CMidiDevice* midiDevice;
			try
			{
				if (val != null)
				{
					midiDevice = Module1.xu(val);
				}
				else
				{
					midiDevice = null;
				}
			}
			catch
			{
				Module1.delete(val, 409708u);
				throw;
			}
			// The device ID is stored before the device is added to the array and handed to the
			// later calls.
			midiDevice->deviceID = devID;
			// New byte size is (count + 1) pointers: with 8-byte pointers and two devices held, 2
			// * 8 + 8 = 24 bytes; on the first call the old pointer is null, which C realloc
			// treats like malloc.
			m_MidiReceiver = (CMidiDevice**)Module1.realloc(m_MidiReceiver, (uint)(m_MidiReceiverSize * sizeof(CMidiDevice*) + sizeof(CMidiDevice*)));
			// The new device lands at index equal to the old count, so the first Start gets index
			// 0, the second index 1.
			m_MidiReceiver[m_MidiReceiverSize] = midiDevice;
			m_MidiReceiverSize++;
			// The current assign flags go to Module1.xx, and only then is Module1.xy called with
			// the same device.
			Module1.xx(midiDevice, m_Assign_NoteOn, m_Assign_CCSoundOff, m_Assign_SysRealMes, m_Assign_Stop);
			Module1.xy(midiDevice);
		}

		/// <summary>SoundCLR.CMidiCtrl.GetMessage(System.Int32,System.UInt32&amp;,System.Int32&amp;,System.Int32&amp;,System.UInt32&amp;)</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool GetMessage(int i, ref uint command_mes, ref int midi_ch, ref int onoff, ref uint vol)
		{
			// i is not checked here and must lie between 0 and m_MidiReceiverSize - 1; the ref
			// arguments are filled in by Module1.yc.
			return Module1.yc(m_MidiReceiver[i], ref command_mes, ref midi_ch, ref onoff, ref vol);
		}

		/// <summary>SoundCLR.CMidiCtrl.GetMessageListSize(System.Int32)</summary>
		public unsafe int GetMessageListSize(int i)
		{
			// Same index rule as GetMessage; the native result is cast to int.
			return (int)Module1.yb(m_MidiReceiver[i]);
		}
	}

	/// <summary>SoundCLR.AudioCLI</summary>
	public partial class AudioCLI: IDisposable
	{
		/// <summary>
		/// Native object created once in the constructor and passed first to every Module1 call in
		/// this class.
		/// </summary>
		private unsafe CAudio* audio;

		/// <summary>
		/// Set to 40 in the constructor, the byte size of the Windows WAVEFORMATEXTENSIBLE
		/// structure.
		/// </summary>
		public int waveformatextensible_size;

		/// <summary>SoundCLR.AudioCLI.AudioCLI()</summary>
		public unsafe AudioCLI()
		{
			// Same allocate, initialise, and delete-on-throw pattern as CMidiCtrl.Start; the size
			// given to delete matches the one given to new.
			CAudio* val = (CAudio*)Module1.@new(40208u);
			CAudio* ptr;
			try
			{
				if (val != null)
				{
					ptr = Module1.va(val);
				}
				else
				{
					ptr = null;
				}
			}
			catch
			{
				Module1.delete(val, 40208u);
				throw;
			}
			audio = ptr;
			waveformatextensible_size = 40;
		}

		private void OnFinalize()
		{
			Dispose();
		}

		/// <summary>SoundCLR.AudioCLI.SetWndHandle(System.IntPtr)</summary>
		public unsafe void SetWndHandle(IntPtr handle)
		{
			// The handle value is reinterpreted as a window pointer; nothing is copied or
			// duplicated.
			HWND__* hWnd = (HWND__*)handle.ToPointer();
			Module1.ve(audio, hWnd);
		}

		/// <summary>SoundCLR.AudioCLI.EnumSoundDevice()</summary>
		public unsafe void EnumSoundDevice()
		{
			Module1.vf(audio);
		}

		/// <summary>SoundCLR.AudioCLI.GetWASAPIDeviceSize()</summary>
		public unsafe int GetWASAPIDeviceSize()
		{
			return Module1.vi(audio);
		}

		/// <summary>SoundCLR.AudioCLI.GetWASAPIDeviceName(System.Int32)</summary>
		public unsafe string GetWASAPIDeviceName(int n)
		{
			// The returned UTF-16 characters up to the first null are copied into a new managed
			// string, so later native changes do not affect it.
			return new string(Module1.vg(audio, n));
		}

		/// <summary>SoundCLR.AudioCLI.GetWASAPIDeviceID(System.Int32)</summary>
		public unsafe string GetWASAPIDeviceID(int n)
		{
			return new string(Module1.vh(audio, n));
		}

		/// <summary>SoundCLR.AudioCLI.GetWASAPIDriverFormat(System.Boolean)</summary>
		public unsafe IntPtr GetWASAPIDriverFormat([MarshalAs(UnmanagedType.U1)] bool is_exclusive)
		{
			// The flag picks between two native format pointers, vn for exclusive and vm
			// otherwise; the pointer is wrapped as it is, so callers read native memory directly.
			if (is_exclusive)
			{
				return new IntPtr(Module1.vn(audio));
			}
			return new IntPtr(Module1.vm(audio));
		}

		/// <overloads>
		/// <summary>SoundCLR.AudioCLI.CreateDrivers(System.Int32,System.Int32,System.Int32,System.Int32,System.Int32)</summary>
		/// <summary>SoundCLR.AudioCLI.CreateDrivers(System.Int32,System.Int32,System.Boolean,System.Int32,System.Int32,System.Int32,System.Int32)</summary>
		/// <summary>SoundCLR.AudioCLI.CreateDrivers(System.Int32,System.String)</summary>
		/// </overloads>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool CreateDrivers(int group, int dev_num, int bufsize, int rate, int buf_factor)
		{
			// The three overloads all reach Module1.vj: this one with rate and buffer factor, the
			// next adding exclusive mode, channels and bit depth, the last with a device ID
			// string.
			return Module1.vj(audio, group, dev_num, bufsize, rate, buf_factor);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool CreateDrivers(int group, int dev_num, [MarshalAs(UnmanagedType.U1)] bool is_exclusive, int bufsize, int channels, int rate, int bit)
		{
			return Module1.vj(audio, group, dev_num, is_exclusive, bufsize, channels, rate, bit);
		}

		/// <summary>SoundCLR.AudioCLI.CreateDrivers(System.Int32,System.String)</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool CreateDrivers(int group, string id)
		{
			char* ptr;
			// The ID is copied to unmanaged memory for the call; leaving the using block frees it,
			// even on the return from inside, so the pointer is valid only during vj.
			using (new context_node_wchar(&ptr, id))
			{
				return Module1.vj(audio, group, ptr);
			}
		}

		/// <summary>SoundCLR.AudioCLI.ReleaseDrivers()</summary>
		public unsafe void ReleaseDrivers()
		{
			Module1.vu(audio);
		}

		/// <summary>SoundCLR.AudioCLI.GetASIODeviceSize()</summary>
		public unsafe int GetASIODeviceSize()
		{
			return Module1.vp(audio);
		}

		/// <summary>SoundCLR.AudioCLI.GetASIODeviceName(System.Int32)</summary>
		public unsafe string GetASIODeviceName(int n)
		{
			return new string(Module1.vq(audio, n));
		}

		/// <summary>SoundCLR.AudioCLI.Open(System.Int32,System.String)</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Open(int ch, string fname)
		{
			char* ptr;
			using (new context_node_wchar(&ptr, fname))
			{
				// The file name follows the same rule: its unmanaged copy exists only while vw
				// runs.
				return Module1.vw(audio, ch, ptr);
			}
		}

		/// <summary>SoundCLR.AudioCLI.Start(System.Int32)</summary>
		public unsafe void Start(int ch)
		{
			// Start, Pause, ReStart, Stop and Close pass the channel number unchanged, with no
			// range check on the managed side.
			Module1.vx(audio, ch);
		}

		/// <summary>SoundCLR.AudioCLI.Pause(System.Int32)</summary>
		public unsafe void Pause(int ch)
		{
			Module1.vy(audio, ch);
		}

		/// <summary>SoundCLR.AudioCLI.ReStart(System.Int32)</summary>
		public unsafe void ReStart(int ch)
		{
			Module1.vz(audio, ch);
		}

		/// <summary>SoundCLR.AudioCLI.Stop(System.Int32)</summary>
		public unsafe void Stop(int ch)
		{
			Module1.wa(audio, ch);
		}

		/// <summary>SoundCLR.AudioCLI.Close(System.Int32)</summary>
		public unsafe void Close(int ch)
		{
			Module1.wb(audio, ch);
		}

		/// <summary>SoundCLR.AudioCLI.IsWaveFinished(System.Int32)</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsWaveFinished(int ch)
		{
			return Module1.wc(audio, ch);
		}

		/// <summary>SoundCLR.AudioCLI.Volume(System.Int32,System.Int32,System.Single,System.Single)</summary>
		public unsafe void Volume(int ch, int group, float volume, float pan)
		{
			Module1.wd(audio, ch, group, volume, pan);
		}

		/// <summary>SoundCLR.AudioCLI.SetPlayPos(System.Int32,System.UInt32)</summary>
		public unsafe void SetPlayPos(int ch, uint pos)
		{
			Module1.wg(audio, ch, pos);
		}

		/// <summary>SoundCLR.AudioCLI.GetWaveDataSize(System.Int32)</summary>
		public unsafe uint GetWaveDataSize(int ch)
		{
			return Module1.wh(audio, ch);
		}

		/// <summary>SoundCLR.AudioCLI.Pump()</summary>
		public unsafe void Pump()
		{
			Module1.wj(audio);
		}

		/// <summary>SoundCLR.AudioCLI.SetSettingParam(System.Int32,System.Int32,System.Double,System.Double,System.Double,System.Double)</summary>
		public unsafe void SetSettingParam(int preBufSize, int BufSize, double gauge1, double level1, double gauge2, double level2)
		{
			Module1.vv(audio, preBufSize, BufSize, gauge1, level1, gauge2, level2);
		}

		/// <summary>SoundCLR.AudioCLI.GetErrorMessage()</summary>
		public unsafe string GetErrorMessage()
		{
			// A null native pointer yields null rather than an empty string; otherwise the bytes
			// up to the first zero are decoded with the system's default ANSI code page.
			sbyte* ptr = Module1.wk(audio);
			string result = null;
			if (ptr != null)
			{
				result = new string(ptr);
			}
			return result;
		}

		/// <summary>SoundCLR.AudioCLI.ClearErrorMessage()</summary>
		public unsafe void ClearErrorMessage()
		{
			Module1.wl(audio);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Same split as CMidiCtrl: explicit disposal goes to OnDispose, the other path to
			// OnFinalize.
			if (disposing)
			{
				OnDispose();
			}
			else
			{
				OnFinalize();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
namespace std
{
	/// <summary>
	/// Opaque 8-byte value laid out to match the native type; copying and destruction are delegated
	/// to Module1.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct exception_ptr
	{
		[SpecialName]
		public unsafe static void __ExceptionPtrCopy(exception_ptr* dest, exception_ptr* src)
		{
			// The copy is skipped entirely when no destination is given.
			if (dest != null)
			{
				Module1.__ExceptionPtrCopy(dest, src);
			}
		}

		[SpecialName]
		public unsafe static void __ExceptionPtrDestroy(exception_ptr* ptr)
		{
			// Unlike the copy, no null check is made before delegating.
			Module1.__ExceptionPtrDestroy(ptr);
		}
	}
}
namespace msclr.interop
{
	internal class context_node_base
	{
		public static bool _Needs_Context = true;

		/// <summary>msclr::interop::context_node_base::context_node_base()</summary>
		public context_node_base()
		{
		}
	}
	internal class context_node_char : context_node_base, IDisposable
	{
		/// <summary>
		/// Released through Module1.agt on either disposal path.
		/// </summary>
		private unsafe sbyte* _ptr;

		private unsafe void ReleasePointer()
		{
			Module1.agt(_ptr);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Both branches reach the same Module1.agt release, directly or through
			// ReleasePointer.
			if (disposing)
			{
				Module1.agt(_ptr);
			}
			else
			{
				ReleasePointer();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	internal class context_node_wchar : context_node_base, IDisposable
	{
		private IntPtr _ip;

		public unsafe context_node_wchar(char** _to_object, string _from_object)
		{
			// StringToHGlobalUni copies the text plus a terminating null char into unmanaged
			// memory, and returns IntPtr.Zero for a null string; the caller's pointer is set to
			// that block.
			_ip = Marshal.StringToHGlobalUni(_from_object);
			*_to_object = (char*)_ip.ToPointer();
		}

		private void FreeHandle()
		{
			// The zero check skips the free when no block was allocated, as with a null source
			// string.
			if (_ip != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_ip);
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// The block is freed whether disposal is explicit or not.
			FreeHandle();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	internal class marshal_context: IDisposable
	{
		/// <summary>
		/// Objects registered for release when the context is disposed.
		/// </summary>
		internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

		/// <summary>msclr::interop::marshal_context::marshal_context()</summary>
		public marshal_context()
		{
		}

		private void CleanUp()
		{
			// Entries are visited in insertion order; those that are not IDisposable are skipped.
			foreach (object item in _clean_up_list)
			{
				(item as IDisposable)?.Dispose();
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Only explicit disposal runs the cleanup.
			if (disposing)
			{
				CleanUp();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
namespace CrtImplementationDetails
{
	[Serializable]
	internal class Exception: System.Exception
	{
		protected Exception(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public Exception(string message, System.Exception innerException)
			: base(message, innerException)
		{
		}

		public Exception(string message)
			: base(message)
		{
		}
	}
	[Serializable]
	internal class ModuleLoadException: System.Exception
	{
		/// <summary>
		/// Message text for a failure that occurs while another module-load failure is being
		/// handled.
		/// </summary>
		public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		protected ModuleLoadException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public ModuleLoadException(string message, System.Exception innerException)
			: base(message, innerException)
		{
		}

		public ModuleLoadException(string message)
			: base(message)
		{
		}
	}
	[Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		/// <summary>
		/// Slots: 0 exception type, 1 message, 2 primary (inner) exception text, 3 nested exception
		/// text.
		/// </summary>
		private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

		private System.Exception _NestedException;

		/// <summary>CrtImplementationDetails::ModuleLoadExceptionHandlerException::ModuleLoadExceptionHandlerException(System.Runtime.Serialization.SerializationInfo,System.Runtime.Serialization.StreamingContext)</summary>
		protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Reads the entry GetObjectData writes under the same key, so both names must stay
			// equal.
			NestedException = (System.Exception)info.GetValue("NestedException", typeof(System.Exception));
		}

		/// <summary>CrtImplementationDetails::ModuleLoadExceptionHandlerException::ModuleLoadExceptionHandlerException(System.String,System.Exception,System.Exception)</summary>
		public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException)
			: base(message, innerException)
		{
			NestedException = nestedException;
		}

		/// <summary>CrtImplementationDetails::ModuleLoadExceptionHandlerException::get_NestedException()</summary>
		public System.Exception NestedException
		{
			get
			{
				return _NestedException;
			}
			set
			{
				_NestedException = value;
			}
		}

		/// <summary>CrtImplementationDetails::ModuleLoadExceptionHandlerException::ToString()</summary>
		public override string ToString()
		{
			// Null message, inner or nested exception each become an empty string before
			// formatting.
			return string.Format(formatString, GetType(), Message ?? string.Empty, InnerException?.ToString() ?? string.Empty, NestedException?.ToString() ?? string.Empty);
		}

		/// <summary>CrtImplementationDetails::ModuleLoadExceptionHandlerException::GetObjectData(System.Runtime.Serialization.SerializationInfo,System.Runtime.Serialization.StreamingContext)</summary>
		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Adds the nested exception after the base data under the key the serialization
			// constructor reads.
			info.AddValue("NestedException", NestedException, typeof(System.Exception));
		}
	}
	/// <summary>
	/// Handlers are kept on a stack, so they run in reverse order of registration: A added before B
	/// means B runs first.
	/// </summary>
	internal class ModuleUninitializer: Stack
	{
		/// <summary>
		/// One lock shared by AddHandler and the unload handler, so registration and execution
		/// never overlap.
		/// </summary>
		private static object @lock = new object();

		/// <summary>
		/// The single instance is created with the type, and its constructor subscribes to the
		/// unload events.
		/// </summary>
		internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

		[SecuritySafeCritical]
		internal void AddHandler(System.EventHandler handler)
		{
			bool lockTaken = false;
			// PrepareDelegate prepares the handler in advance for a constrained execution region,
			// so it can run during unload without needing to be compiled then.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				// Passing lockTaken by ref lets the finally block release the lock only if it was
				// really acquired.
				Monitor.Enter(@lock, ref lockTaken);
				RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
		}

		/// <summary>CrtImplementationDetails::ModuleUninitializer::ModuleUninitializer()</summary>
		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			// One handler serves both domain unload and process exit.
			EventHandler value = SingletonDomainUnload;
			AppDomain.CurrentDomain.DomainUnload += value;
			AppDomain.CurrentDomain.ProcessExit += value;
		}

		/// <summary>CrtImplementationDetails::ModuleUninitializer::SingletonDomainUnload(System.Object^,System.EventArgs^)</summary>
		[PrePrepareMethod]
		[SecurityCritical]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(@lock, ref lockTaken);
				// Stack enumeration yields the most recently pushed handler first; handlers stay
				// on the stack after they run.
				foreach (System.EventHandler handler in this)
				{
					handler(source, arguments);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
		}
	}
	/// <summary>
	/// Carries no message of its own; only the type signals the condition.
	/// </summary>
	[Serializable]
	internal class OpenMPWithMultipleAppdomainsException : System.Exception
	{
		protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public OpenMPWithMultipleAppdomainsException()
		{
		}
	}
}
namespace vc.cppcli.attributes.f
{
	/// <summary>
	/// Marker attribute allowed several times on an assembly; its constructor ignores the string it
	/// receives.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute: Attribute
	{
		public CppInlineNamespaceAttribute(string A_0)
		{
		}
	}
}
namespace vc.cppcli.attributes.g
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute: Attribute
	{
		public CppInlineNamespaceAttribute(string A_0)
		{
		}
	}
}
namespace vc.cppcli.attributes.h
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute: Attribute
	{
		public CppInlineNamespaceAttribute(string A_0)
		{
		}
	}
}
namespace vc.cppcli.attributes.j
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute: Attribute
	{
		public CppInlineNamespaceAttribute(string A_0)
		{
		}
	}
}
namespace vc.cppcli.attributes.o
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute: Attribute
	{
		public CppInlineNamespaceAttribute(string A_0)
		{
		}
	}
}
namespace vc.cppcli.attributes.p
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute: Attribute
	{
		public CppInlineNamespaceAttribute(string A_0)
		{
		}
	}
}
namespace vc.cppcli.attributes.u
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute: Attribute
	{
		public CppInlineNamespaceAttribute(string A_0)
		{
		}
	}
}
namespace vc.cppcli.attributes.v
{
	/// <summary>
	/// Same empty marker attribute as the others, declared in its own namespace.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute: Attribute
	{
		public CppInlineNamespaceAttribute(string A_0)
		{
		}
	}
}
