using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NAudio.Midi;

namespace QMixWPF
{
	/// <summary>
	/// Serialized with System.Text.Json, so only the public properties are saved and loaded, and
	/// defaults apply to any missing key.
	/// </summary>
	public class JsonMidiDeviceSetting
	{
		// ファイル保存を行うバージョンの設定
		public string Version { get; set; } = Const.MidiVersion;

		// 実際に使われる設定値
		public bool m_Assign_SysRealMes { get; set; } = true;    // システムリアルタイムを割当てるか？
		/// <summary>
		/// Each Assign flag gates whether that MIDI message type triggers mixer actions.
		/// </summary>
		public bool m_Assign_NoteOn { get; set; } = true;    // ノートオンを割当てるか？
		public bool m_Assign_Stop { get; set; } = true;    // ストップを割当てるか？
		public bool m_Assign_CCSoundOff { get; set; } = true;    // CCを割当てるか？

		/// <summary>
		/// True tries to reconnect the saved devices in MidiDeviceInfo at startup.
		/// </summary>
		public bool m_IsStartupConnect { get; set; } = true;       // 起動時に自動接続するかの設定。

		public List<JsonMidiDeviceInfo> MidiDeviceInfo { get; set; } = new List<JsonMidiDeviceInfo>();
	}

	/// <summary>
	/// MidiDeviceInfo as saved in the JSON setting file: properties, since System.Text.Json writes
	/// properties only.
	/// </summary>
	public class JsonMidiDeviceInfo
	{
		public string Name { get; set; }
		public string Id { get; set; }
		public bool IsSelected { get; set; }
		public string Type { get; set; }
	}
}
