/*
 * Lists the system's Wave, active WASAPI render and ASIO output devices in parallel lists. Each of
 * the three output groups holds a device type, device number and exclusive flag in deviceInfo.
 * CreateDriversList rebuilds all lists and then resets every group to Wave device 0.
 */
using System;
using System.Collections.Generic;
using NAudio.Wave;
using NAudio.CoreAudioApi;


namespace QMixWPF
{
		public class SoundDevice
		{
			//デバイスリスト
			public List<String> driver_names_WAVE;
			public List<String> driver_names_WASAPI;
			public List<String> driver_names_ASIO;

			public List<Guid> driver_guid_WAVE;
			public List<String> driver_id_WASAPI;
			public List<MMDevice> device_WASAPI;


			/// <summary>
			/// One entry per output group, filled in the constructor so SetDeviceInfo never meets a
			/// null entry.
			/// </summary>
			public DeviceInfo[] deviceInfo = new DeviceInfo[3];

			public SoundDevice()
			{
				for (int i = 0; i < 3; i++)
				{
					deviceInfo[i] = new DeviceInfo();
				}
			}

			public void SetDeviceInfo(int group,int device, int dev_num, bool is_exclusive = false)
			{
				deviceInfo[group].device = device;
				deviceInfo[group].dev_num = dev_num;
				deviceInfo[group].is_exclusive = is_exclusive;
			}

			//ドライバーのリストを作る
			public void CreateDriversList()
			{
				CreateDriversListWAVE();
				CreateDriversListWASAPI();
				CreateDriverListASIO();
				for (int i = 0; i < 3; i++)
				{
					// Every group is reset to Wave device 0 after a rebuild, until Sound applies
					// the user's choices.
					SetDeviceInfo(i, Const.DEVICE_WAVE, 0);
				}
			}

			public void CreateDriversListWAVE()
			{
				// Names and GUIDs are added in the same order, so index i in both lists refers to
				// the same Wave device.
				driver_names_WAVE = new List<string>();
				driver_guid_WAVE = new List<Guid>();
				for (int i = 0; i < WaveOut.DeviceCount; i++)
				{
					var cap = WaveOut.GetCapabilities(i);
					driver_names_WAVE.Add(cap.ProductName);
					driver_guid_WAVE.Add(cap.ProductGuid);

				}
			}


		public void CreateDriversListWASAPI()
		{
			driver_names_WASAPI = new List<string>();
			device_WASAPI=new List<MMDevice>();
			driver_id_WASAPI = new List<string>();

			MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
			// Only active render endpoints are listed; the device, its name and its ID share one
			// index across three lists.
			MMDeviceCollection devices = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);
			foreach ( MMDevice device in devices)
			{
				device_WASAPI.Add(device);
				driver_names_WASAPI.Add(device.FriendlyName);
				driver_id_WASAPI.Add(device.ID);
			}
		}

		/// <summary>
		/// Index is a position in the WASAPI lists built above and must be within their count.
		/// </summary>
		public MMDevice GetMMDevice(int index) { return device_WASAPI[index]; }
		public void CreateDriverListASIO()
		{
			string[] driver_names = NAudio.Wave.AsioOut.GetDriverNames();
			driver_names_ASIO = new List<string>();
			for (int i = 0; i < driver_names.Length; i++)
			{
				driver_names_ASIO.Add(driver_names[i]);
			}
		}
	}

	public class DeviceInfo
	{
		/// <summary>
		/// Type code, compared against the Const.DEVICE_ values.
		/// </summary>
		public int device;//0 Wave, 1 DS, 2 WASAPI 3 ASIO
		public int dev_num;//device番号
		public bool is_exclusive; //WASAPI専用　排他かどうか
	}
}
