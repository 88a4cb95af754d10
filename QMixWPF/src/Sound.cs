/*
 * Wraps an Audio player for seven playback channels and computes, for each channel, one master-bus
 * level and two group-bus levels from the fader, group, crossfader and master settings. Device
 * handling enumerates Wave, WASAPI and ASIO outputs into selectable lists, restores saved or
 * previous selections, and passes one device per output group to Audio before it builds its
 * drivers. Fades use nine 10 ms timers, one per fade slot: slots 0–6 are channels and 7–8 are
 * group faders 1 and 2. Each tick advances the gauge by elapsed stopwatch time and reports the new
 * position back to MainWindow.
 */
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NAudio.Wave;
using System.Windows.Interop;
using System.Timers;

////////////////////////////////////////////////////////////////////////////////////////////////////
//Soundクラス
////////////////////////////////////////////////////////////////////////////////////////////////////
namespace QMixWPF
{
	public class Sound
	{
		//マスターボリューム
		public double m_MasterVolume = 8.0;
		/// <summary>
		/// Crossfader position on the same 0–10 scale as the other faders; it weights channels and
		/// groups whose crossfade membership is 1 or 2.
		/// </summary>
		public double m_CrossVolume;
		/// <summary>
		/// Index 0 is not read by Volume; only groups 1 and 2 are mixed.
		/// </summary>
		public double[] m_GroupVolume = new double[3];
		public double[] m_ChVolume = new double[7];

		/// <summary>
		/// Bit mask per channel: Volume tests bit value 2 for group 1 and 4 for group 2.
		/// </summary>
		public uint[] m_MemberGroup = new uint[7];          // どのグループに属しているかを各Chごとに示す
		/// <summary>
		/// 1 scales the channel by (1 - cross/10) and 2 by cross/10; any other value leaves it
		/// unscaled.
		/// </summary>
		public uint[] m_MemberCross = new uint[7];          // クロスフェーダーグループ
		public uint[] m_MemberCrossGroup = new uint[3];     //0:何もしない,　1:A, 2:B
		/// <summary>
		/// Only indices 1 and 2 are read: when set, a member channel's group level is also added to
		/// its master-bus level.
		/// </summary>
		public bool[] m_MemberMaster = new bool[3];       // どのグループのマスターフェーダーにリンクしているか
		/// <summary>
		/// When false, a channel's own fader adds nothing to the master bus, so it reaches the
		/// master only through linked groups.
		/// </summary>
		public bool[] m_MemberMasterCH = new bool[7];       // どのグループのマスターフェーダーにリンクしているか

		/// <summary>
		/// Index 0 mutes the master bus and indices 1 and 2 mute the group buses.
		/// </summary>
		public bool[] m_Output = new bool[3];
		public double[] m_FaderPan = new double[7];       // -1.00 ～ 1.00 の値

		private Audio audio;
		public SoundDevice soundDevice = new SoundDevice();
		public List<AudioDeviceInfo> WaveDeviceList = new List<AudioDeviceInfo>();
		public List<AudioDeviceInfo> WASAPIDeviceList = new List<AudioDeviceInfo>();
		public List<AudioDeviceInfo> ASIODeviceList = new List<AudioDeviceInfo>();

		public WAVEProperty m_WASAPI_DeviceFormat = new WAVEProperty();
		public WAVEProperty m_ASIO_DeviceFormat = new WAVEProperty();

		public Stopwatch m_Watch;

		/// <summary>
		/// Nine timers indexed like the fade arrays below: channels 0–6, then slots 7 and 8 for
		/// groups 1 and 2.
		/// </summary>
		public List<System.Timers.Timer> m_Timer = new List<System.Timers.Timer>();
		/// <summary>
		/// Holds the slot index while that slot's timer is running and 0 once it has stopped;
		/// OnTimedProc only fades when this equals the slot index.
		/// </summary>
		public uint[] m_TimerID = new uint[9];
		/// <summary>
		/// Stopwatch milliseconds at the last tick, used to turn the per-millisecond step into a
		/// gauge change.
		/// </summary>
		public uint[] m_TimerEventTime = new uint[9];
		public uint[] m_TimerEventInitTime = new uint[9];
		/// <summary>
		/// Gauge change per millisecond, always positive; Fading adds it for fade-in and subtracts
		/// it for fade-out.
		/// </summary>
		public double[] m_GaugeStep = new double[9];
		public double[] m_FaderDispStep = new double[9];
		public double[] m_FadeOutMinGauge = new double[9];
		public double[] m_FadeInMaxGauge = new double[9];

		/// <summary>
		/// Gauge/level breakpoint pairs kept here and forwarded to Audio by SetSettingParam.
		/// </summary>
		public double m_SlowVolPointHigh = 2;
		public double m_SlowPointSubstVolHigh = 0.2;
		public double m_SlowVolPointLow = 1;
		public double m_SlowPointSubstVolLow = 0.1;

		private string m_ErrorMessage;

		private MainWindow parent;

		/// <summary>
		/// The Audio instance receives this object's SoundDevice, so EnumDeviceList must give it
		/// the same instance after rebuilding the lists.
		/// </summary>
		public Sound()
		{
			audio = new Audio(soundDevice);
		}

		/// <summary>
		/// Fades and FadingStop use parent's channel status flags and fader callbacks, so this must
		/// be called before any fade starts or any channel is stopped.
		/// </summary>
		public void SetParent(MainWindow parent)
		{
			this.parent = parent;
		}

		//初期化
		public void Initialize()
		{
			// タイマー作成
			for (int i = 0; i < 9; i++)
			{
				m_TimerID[i] = 0;
				// Timers are enabled and then stopped at once, so all nine start idle until
				// TimerStart starts one.
				System.Timers.Timer timer = new System.Timers.Timer(10);
				timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedProc);
				timer.AutoReset = true;
				timer.Enabled = true;
				timer.Stop();
				m_Timer.Add(timer);
			}
			m_Watch = new System.Diagnostics.Stopwatch();

			//グループゲージ初期位置設定
			for (int i = 0; i < 3; i++) m_GroupVolume[i] = 0.0;
			//チャンネルゲージ初期位置設定
			InitializeChGauge();

			//どのグループのマスターフェーダーにリンクしているか
			for (int i = 0; i < 7; i++)	m_MemberMasterCH[i] = true;
			// Groups 1 and 2 start linked to the master; index 0 is not used.
			for (int i = 1; i < 3; i++)	m_MemberMaster[i] = true;

			// Only the master bus is on at start; both group buses stay muted until m_Output[1] or
			// [2] is set.
			m_Output[0] = true;
		}

		public void InitializeChGauge()
		{
			//チャンネルゲージ初期位置設定
			for (int i = 0; i < 7; i++)
				m_ChVolume[i] = 0.0;
		}

		//使用するドライバの決定
		public void SelectSoundDriver()
		{
			//出力チャンネルにドライバの情報をセット
			for (int i = 0; i < 3; i++)
			{
				// Every output group first gets -1/-1, so a group with no selected device stays
				// unassigned.
				audio.SetDeviceInfo(i, -1, -1);
			}
			// Wave, WASAPI and ASIO are scanned in that order, so a selection found in a later
			// list overwrites an earlier one for the same group.
			if (WaveDeviceList.Count > 0)
			{
				for (int i = 0; i < 3; i++)
				{
					for (int j = 0; j < WaveDeviceList.Count; j++)
					{
						if (WaveDeviceList[j].IsSelected[i])
						{
							// Wave and WASAPI pass the list index j, and the first selected device
							// in each list wins because of the break.
							audio.SetDeviceInfo(i, Const.DEVICE_WAVE, j);
							break;
						}
					}
				}
			}
			if (WASAPIDeviceList.Count > 0)
			{
				for (int i = 0; i < 3; i++)
				{
					for (int j = 0; j < WASAPIDeviceList.Count; j++)
					{
						var info = WASAPIDeviceList[j];
						if (info.IsSelected[i])
						{
							var is_exclusive = info.IsWASAPIExclusive[i];
							// The exclusive-mode flag is taken per output group, so the same
							// endpoint can be shared for one group and exclusive for another.
							audio.SetDeviceInfo(i, Const.DEVICE_WASAPI, j, is_exclusive);
							break;
						}
					}
				}
			}
			if (ASIODeviceList.Count > 0)
			{
				for (int i = 0; i < 3; i++)
				{
					for (int j = 0; j < ASIODeviceList.Count; j++)
					{
						if (ASIODeviceList[j].IsSelected[i])
						{
							// ASIO passes dev_num, the driver's index in the full ASIO name list,
							// because drivers that fail to open are left out of ASIODeviceList and
							// the list index can differ. With no break, the last selected ASIO
							// driver wins.
							audio.SetDeviceInfo(i, Const.DEVICE_ASIO, ASIODeviceList[j].dev_num);
						}
					}
				}
			}

			// Runs only after all three groups have their device info, so it builds from the final
			// choices.
			audio.CreateSoundDriver();
		}

		// 使用可能なドライバの列挙（DSound, WASAPI, ASIO）
		public void EnumDeviceList()
		{
			//デバイスの列挙
			soundDevice.CreateDriversList();
			// Assigns the rebuilt device lists to Audio's field as well.
			audio.soundDevice = soundDevice;

			WaveDeviceList.Clear();
			WASAPIDeviceList.Clear();
			ASIODeviceList.Clear();

			//ASIO デバイスのリストアップ
			for (int i = 0; i < soundDevice.driver_names_ASIO.Count; i++)
			{
				AudioDeviceInfo info = new AudioDeviceInfo();
				info.Name = soundDevice.driver_names_ASIO[i];
				info.dev_num = i;
				info.Type = "ASIO";
				// Each ASIO driver is opened once and disposed at once as a probe; a driver that
				// throws is not listed.
				try
				{
					var driver = new NAudio.Wave.AsioOut(info.Name);
					driver.Dispose();
				}
				catch
				{

					info = null;
				}
				if (info != null)
				{
					ASIODeviceList.Add(info);
				}

			}

			//Wave デバイスのリストアップ
			for (int i = 0; i < soundDevice.driver_names_WAVE.Count; i++)
			{
				AudioDeviceInfo info = new AudioDeviceInfo();
				info.Name = soundDevice.driver_names_WAVE[i];
				info.guid = soundDevice.driver_guid_WAVE[i];
				info.dev_num = i;
				info.Type = "Wave";
				WaveDeviceList.Add(info);
			}

			//WASAPI デバイスのリストアップ
			for (int i = 0; i < soundDevice.driver_names_WASAPI.Count; i++)
			{
				AudioDeviceInfo info = new AudioDeviceInfo();
				info.Name = soundDevice.driver_names_WASAPI[i];
				info.Id = soundDevice.driver_id_WASAPI[i];
				info.dev_num = i;
				info.Type = "WASAPI";
				WASAPIDeviceList.Add(info);
			}

		}

		/// <summary>
		/// Rebuilds the lists and copies each output group's saved selection onto the device that
		/// matches by name, type, and Wave GUID or WASAPI ID. ASIO devices are matched by name and
		/// type only.
		/// </summary>
		public void EnumDeviceList(Setting setting)
		{
			EnumDeviceList();



			// Tracks which of the three output groups ended up with a selected device after the
			// saved settings were applied.
			bool[] is_selected = new bool[3];
			for (int i = 0; i < 3; i++)
			{
				is_selected[i] = false;
			}

			//Wave デバイスのリストアップ
			for (int i = 0; i < WaveDeviceList.Count; i++)
			{
				AudioDeviceInfo info = WaveDeviceList[i];
				for (int ch = 0; ch < 3; ch++)
				{
					if (setting.m_AudioDevInfo[ch]!=null && setting.m_AudioDevInfo[ch].Name==info.Name && setting.m_AudioDevInfo[ch].guid==info.guid && setting.m_AudioDevInfo[ch].Type == info.Type) 
					{ 
						// Copies the saved flag only for its own group index, so a saved entry for
						// group 0 cannot select a device for group 1.
						info.IsSelected[ch] = setting.m_AudioDevInfo[ch].IsSelected[ch];
						if (info.IsSelected[ch])
						{
							is_selected[ch] = true;
						}
					}
				}
			}
			//WASAPI デバイスのリストアップ
			for (int i = 0; i < WASAPIDeviceList.Count; i++)
			{
				AudioDeviceInfo info = WASAPIDeviceList[i];
				for (int ch = 0; ch < 3; ch++)
				{
					if (setting.m_AudioDevInfo[ch] != null && setting.m_AudioDevInfo[ch].Name == info.Name && setting.m_AudioDevInfo[ch].Id == info.Id && setting.m_AudioDevInfo[ch].Type == info.Type)
					{
						info.IsSelected[ch] = setting.m_AudioDevInfo[ch].IsSelected[ch];
						info.IsWASAPIExclusive[ch] = setting.m_AudioDevInfo[ch].IsWASAPIExclusive[ch];
						if (info.IsSelected[ch])
						{
							is_selected[ch] = true;
						}
					}
				}
			}

			//ASIO デバイスのリストアップ
			for (int i = 0; i < ASIODeviceList.Count; i++)
			{
				AudioDeviceInfo info = ASIODeviceList[i];
				for (int ch = 0; ch < 3; ch++)
				{
					if (setting.m_AudioDevInfo[ch] != null && setting.m_AudioDevInfo[ch].Name == info.Name && setting.m_AudioDevInfo[ch].Type == info.Type)
					{
						info.IsSelected[ch] = setting.m_AudioDevInfo[ch].IsSelected[ch];
						if (info.IsSelected[ch])
						{
							is_selected[ch] = true;
						}
					}
				}
			}

			//チェック用設定値が読み込めていない場合はデバイスリストの上のものを使用
			if (!setting.m_IsRead)
			{
				for (int i = 0; i < WaveDeviceList.Count; i++)
				{
					AudioDeviceInfo info = WaveDeviceList[i];
					for (int ch = 0; ch < 3; ch++)
					{
						if (!is_selected[ch])
						{
							info.IsSelected[ch] = true;
							is_selected[ch] = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Re-enumerates devices while keeping the user's choices: it snapshots every entry's
		/// selection and exclusive flags, rebuilds the lists, then copies the flags back to devices
		/// that still match. Devices that disappeared lose their selection.
		/// </summary>
		public void CheckDeviceList()
		{
			List<AudioDeviceInfo> driver_list_wave = new List<AudioDeviceInfo>();
			List<AudioDeviceInfo> driver_list_wasapi;
			List<AudioDeviceInfo> driver_list_asio;
			for (int i = 0; i < WaveDeviceList.Count; i++)
			{
				// Field-by-field copies with new flag arrays are needed because EnumDeviceList
				// clears the lists and creates new AudioDeviceInfo objects.
				AudioDeviceInfo info = new AudioDeviceInfo();
				AudioDeviceInfo info0 = WaveDeviceList[i];
				info.Name = info0.Name;
				info.Id = info0.Id;
				info.guid = info0.guid;
				info.Type = info0.Type;
				info.dev_num = info0.dev_num;
				for (int ch = 0; ch<3; ch++) {
					info.IsSelected[ch] = info0.IsSelected[ch];
					info.IsWASAPIExclusive[ch] = info0.IsWASAPIExclusive[ch];
				}
				driver_list_wave.Add(info);
			}
			driver_list_wasapi = new List<AudioDeviceInfo>();
			for (int i = 0; i < WASAPIDeviceList.Count; i++)
			{
				AudioDeviceInfo info = new AudioDeviceInfo();
				AudioDeviceInfo info0 = WASAPIDeviceList[i];
				info.Name = info0.Name;
				info.Id = info0.Id;
				info.guid = info0.guid;
				info.Type = info0.Type;
				info.dev_num = info0.dev_num;
				for (int ch = 0; ch < 3; ch++)
				{
					info.IsSelected[ch] = info0.IsSelected[ch];
					info.IsWASAPIExclusive[ch] = info0.IsWASAPIExclusive[ch];
				}
				driver_list_wasapi.Add(info);
			}
			driver_list_asio = new List<AudioDeviceInfo>();
			for (int i = 0; i < ASIODeviceList.Count; i++)
			{
				AudioDeviceInfo info = new AudioDeviceInfo();
				AudioDeviceInfo info0 = ASIODeviceList[i];
				info.Name = info0.Name;
				info.Id = info0.Id;
				info.guid = info0.guid;
				info.Type = info0.Type;
				info.dev_num = info0.dev_num;
				for (int ch = 0; ch < 3; ch++)
				{
					info.IsSelected[ch] = info0.IsSelected[ch];
					info.IsWASAPIExclusive[ch] = info0.IsWASAPIExclusive[ch];
				}
				driver_list_asio.Add(info);
			}

			EnumDeviceList();

			//Wave デバイスのリストアップ
			for (int i = 0; i < WaveDeviceList.Count; i++)
			{
				AudioDeviceInfo info = WaveDeviceList[i];
				for (int v = 0; v < driver_list_wave.Count; v++)
				{
					if ((driver_list_wave[v].Name==info.Name && driver_list_wave[v].guid == info.guid && driver_list_wave[v].Type == info.Type)) {
						for (int ch = 0; ch < 3; ch++)
						{
							info.IsSelected[ch] = driver_list_wave[v].IsSelected[ch];
							info.IsWASAPIExclusive[ch] = driver_list_wave[v].IsWASAPIExclusive[ch];
						}
						break;
					}
				}
			}
			//WASAPI デバイスのリストアップ
			for (int i = 0; i < WASAPIDeviceList.Count; i++)
			{
				AudioDeviceInfo info = WASAPIDeviceList[i];
				for (int v = 0; v < driver_list_wasapi.Count; v++)
				{
					if ((driver_list_wasapi[v].Name == info.Name && driver_list_wasapi[v].Id == info.Id && driver_list_wasapi[v].Type == info.Type))
					{
						for (int ch = 0; ch < 3; ch++)
						{
							info.IsSelected[ch] = driver_list_wasapi[v].IsSelected[ch];
							info.IsWASAPIExclusive[ch] = driver_list_wasapi[v].IsWASAPIExclusive[ch];
						}
						break;
					}
				}
			}
			//ASIO デバイスのリストアップ
			for (int i = 0; i < ASIODeviceList.Count; i++)
			{
				AudioDeviceInfo info = ASIODeviceList[i];
				for (int v = 0; v < driver_list_asio.Count; v++)
				{
					if ((driver_list_asio[v].Name == info.Name && driver_list_asio[v].Type == info.Type))
					{
						for (int ch = 0; ch < 3; ch++)
						{
							info.IsSelected[ch] = driver_list_asio[v].IsSelected[ch];
							info.IsWASAPIExclusive[ch] = driver_list_asio[v].IsWASAPIExclusive[ch];
						}
						break;
					}
				}
			}

		}
		//指定されたファイルをスタンバイ
		public Boolean Standby(int ch, string fname, SoundSet soundSet = null)
		{
			// The file is opened with Audio.Open and Standby always returns true.
			audio.Open(ch, fname, soundSet);

			return true;
		}

		//全Chのスタンバイ
		public void AllStandBy()
		{
			for (int i = 0; i < 7; i++)
			{
				// Reopens all seven channels through Audio.ReOpen.
				audio.ReOpen(i);
			}
		}

		public void StandBy(int ch)
		{
			audio.ReOpen(ch);
		}

		//オーディオの開始
		public void Play(int ch)
		{
			// Applies the current fader level before starting so playback starts at the gauge's
			// level.
			Volume(ch, m_ChVolume[ch]);
			audio.Start(ch);
		}

		//オーディオの一時停止
		public void Pause(int ch)
		{
			audio.Pause(ch);
			// Reapplies the fader level after pausing through Audio.Pause.
			Volume(ch, m_ChVolume[ch]);
		}

		//オーディオの再開
		public void ReStart(int ch)
		{
			audio.ReStart(ch);
		}

		//オーディオの停止
		public void Stop(int ch)
		{
			audio.Stop(ch);
			// Also ends any fade on this channel, so a running fade timer cannot keep changing its
			// volume after the stop.
			FadingStop(ch);
		}

		//オーディオの終了
		public void Close(int ch)
		{
			audio.Close(ch);
		}

		public Boolean IsWaveFinished(int ch)
		{

			return audio.IsWaveFinished(ch);
		}

		//全体のボリュームを再設定
		public void SetAllVolume()
		{// ゲージ表示を更新するが、フェーダー自体もここで動かしておく必要あり
			for (int i = 0; i < 7; i++) SetChVolume(i);
		}

		public void SetChVolume(int ch)
		{// ゲージ表示を更新するが、フェーダー自体もここで動かしておく必要あり
			Volume(ch, m_ChVolume[ch]);
		}

		/// <summary>
		/// Stores v as the channel's fader value and sends Audio three levels: bus 0 (master) and
		/// buses 1 and 2 (groups), all with the channel's pan. All faders use a 0–10 scale. Example
		/// with master 8, v 5, no crossfade, master link on, channel in group 1 (bit 2), group 1
		/// volume 10 and linked: ch_cross = 0.5, master level = (0.5 + 1.0 × 0.5) × 0.8 = 0.8,
		/// group 1 level = 1.0 × 0.5 = 0.5 if output 1 is on.
		/// </summary>
		public void Volume(int ch, double v)
		{
			m_ChVolume[ch] = v;

			//コントロールの値
			//マスターボリューム(10.0でMAX）
			double mv_master = m_MasterVolume / 10;
			if (m_Output[0] == false) mv_master = 0;

			//各グループのボリューム（10.0でMAX あとでamplifyを掛けるので10で割っておく）
			double[] mv_group = new double[3];
			double mv_ch = 0.0;
			double[] value = new double[3];
			value[0] = 0;

			//クロスフェーダーグループごとの値
			double mv_cross = 1.0;
			// Crossfade membership scales the channel's own gain; with cross at 3, membership 2
			// gives 0.3 and membership 1 gives 0.7.
			if (m_MemberCross[ch] == 2) mv_cross = m_CrossVolume / 10;
			else if (m_MemberCross[ch] == 1) mv_cross = 1 - m_CrossVolume / 10;

			// The channel's crossfaded fader as a 0–1 gain, shared by all three buses below.
			double ch_cross = mv_cross * v / 10;

			for (int i = 1; i <= 2; i++)
			{
				//接続されていないならミュート
				value[i] = 1;
				if (m_Output[i] == false) value[i] = 0;

				mv_group[i] = m_GroupVolume[i] / 10;

				// Group-level crossfade membership scales the group fader in the same way as
				// channel membership.
				if (m_MemberCrossGroup[i] == 2) mv_group[i] *= m_CrossVolume / 10;
				else if (m_MemberCrossGroup[i] == 1) mv_group[i] *= 1 - m_CrossVolume / 10;
			}

			if (m_MemberMasterCH[ch] == true) mv_ch = 1;
			mv_ch *= ch_cross;
			double result = mv_ch;

			//グループ接続されていないならミュート
			//10.0でMAXなのでここで１行目のフェードを掛けておく

			for (int i = 1; i <= 2; i++)
			{
				uint widx = 0;
				if (i == 1) widx = 2;
				else if (i == 2) widx = 4;

				// A channel outside the group sends 0 to that group bus. Inside the group, a
				// master-linked group also adds its level to the channel's master-bus level.
				if ((m_MemberGroup[ch] & widx) > 0)
				{
					if (m_MemberMaster[i])
					{
						result += mv_group[i] * ch_cross;
					}
				}
				else mv_group[i] = 0;

				mv_group[i] *= value[i] * ch_cross;
			}
			// The master fader scales only bus 0; the group-bus levels do not use it.
			result *= mv_master;

			// Only the master-bus level is capped at 1.0.
			if (result > 1.0)
			{
				result = 1.0;
			}

			audio.Volume(ch, 0, (float)result, (float)m_FaderPan[ch]);
			for (int i = 1; i <= 2; i++)
			{
				audio.Volume(ch, i, (float)mv_group[i], (float)m_FaderPan[ch]);
			}
		}
		//フェードイン開始（フェードスレッド起動）
		public bool StartFadeIn(int ch, double fintime, double max_gauge)
		{
			// A fade time of 0 or less jumps straight to max_gauge, moves the fader and returns
			// false. A positive time starts a fade only when the current gauge is below max_gauge.
			// Slots above 6 read group fader (ch - 6), so 7 and 8 are groups 1 and 2.
			if (fintime > 0)
			{
				double cur_gauge = 0;
				if (ch <= 6)
				{
					cur_gauge = m_ChVolume[ch];
				}
				else
				{
					cur_gauge = m_GroupVolume[ch - 6];
				}
				if (cur_gauge < max_gauge)
				{

					// The last-tick time and the start time both begin at the current stopwatch
					// reading.
					m_TimerEventTime[ch] = (uint)m_Watch.ElapsedMilliseconds;
					m_TimerEventInitTime[ch] = m_TimerEventTime[ch];

					double step_millisec = fintime * 1000;//msec
					// Example: from 2 to 10 over 4 s gives 8 / 4000 = 0.002 per ms, so a 10 ms
					// tick adds about 0.02.
					m_GaugeStep[ch] = (max_gauge - cur_gauge) / step_millisec;//msecあたりのフェーダー値
					m_FaderDispStep[ch] = 0;
					m_FadeInMaxGauge[ch] = max_gauge;

					Console.WriteLine("FinTimer Start Ch={0}", ch);
					// The timer only moves the gauge while parent's IsFadeIn flag for this slot is
					// set, and this method does not set it.
					TimerStart(ch);
					return true;
				}
			}
			else
			{
				SetGaugeVolume(ch, max_gauge);
				parent.SetChFader(ch, max_gauge);
			}
			return false;
		}

		//チャンネル(1～6)またはグループ(7,8)のゲージ値をセットし、ボリュームに反映
		private void SetGaugeVolume(int ch, double gauge)
		{
			if (ch <= 6)
			{
				m_ChVolume[ch] = gauge;
				// A channel change only needs that channel's levels recomputed.
				SetChVolume(ch);
			}
			else
			{
				m_GroupVolume[ch - 6] = gauge;
				// A group fader feeds every member channel, so all seven channels are recomputed.
				SetAllVolume();
			}
		}
		//フェードアウト開始（フェードアウトスレッド起動）
		public bool StartFadeOut(int ch, double fouttime, double min_gauge)
		{
			// Same as StartFadeIn in the downward direction: it starts only when the gauge is
			// above min_gauge. It returns false without changing anything when fouttime is 0 or
			// less.
			if (fouttime > 0)
			{
				double cur_gauge = 0;
				if (ch <= 6)
				{
					cur_gauge = m_ChVolume[ch];
				}
				else
				{
					cur_gauge = m_GroupVolume[ch - 6];
				}

				if (cur_gauge > min_gauge)
				{

					m_TimerEventTime[ch] = (uint)m_Watch.ElapsedMilliseconds;
					m_TimerEventInitTime[ch] = m_TimerEventTime[ch];

					double step_millisec = fouttime * 1000;//msec
					m_GaugeStep[ch] = (cur_gauge - min_gauge) / step_millisec;//msecあたりのフェーダー値
					m_FaderDispStep[ch] = 0;
					m_FadeOutMinGauge[ch] = min_gauge;

					TimerStart(ch);
					return true;
				}
			}
			return false;
		}

		//フェードタイマースタート
		private void TimerStart(int ch)
		{
			// A slot whose timer is already running is left alone, so a second start only changes
			// the step and target the running timer reads.
			if (m_TimerID[ch] == 0)
			{
				m_TimerID[ch] = (uint)ch;

				m_Timer[ch].Start();
			}
		}

		//フェードタイマーストップ
		public void FadingStop(int ch)
		{
			// Clears whichever fade flag is set and stops the timer; with neither flag set, the
			// timer is not touched.
			if (parent.m_ChStatus[ch].IsFadeIn)
			{
				parent.m_ChStatus[ch].IsFadeIn = false;
				TimerStop(ch);
			}
			else if (parent.m_ChStatus[ch].IsFadeOut)
			{
				parent.m_ChStatus[ch].IsFadeOut = false;
				TimerStop(ch);
			}
		}

		public void TimerStop(int ch)
		{
			if (m_TimerID[ch] != 0)
			{
				m_Timer[ch].Stop();
			}
			m_TimerID[ch] = 0;
		}
		/// <summary>
		/// Runs on a System.Timers thread-pool thread, not the UI thread. The timer is found by
		/// reference among the nine, and Fading is called only while that slot's ID shows it as
		/// started.
		/// </summary>
		private void OnTimedProc(object source, ElapsedEventArgs e)
		{
			int chIndex = -1;
			for (int i = 0; i <= 8; i++)
			{
				if ((System.Timers.Timer)source == m_Timer[i])
				{
					chIndex = i;
					break;
				}
			}
			if (chIndex < 0)
			{
				return;
			}

			if ((chIndex <= 8) && (m_TimerID[chIndex] == chIndex))
			{
				Fading(chIndex);
			}
		}
		//フェードインおよびフェードアウト処理
		private void Fading(int ch)
		{
			// Advances one slot by the step times the stopwatch milliseconds since the last tick,
			// so a late tick moves the gauge further and the fade still ends near the set time.
			// When the target is reached or passed, the gauge is clamped to it, the flag is
			// cleared and the timer is stopped.
			bool need_update_gauge = true;
			m_FaderDispStep[ch]++;
			if (parent.m_ChStatus[ch].IsFadeIn)
			{
				//ゲージ値計算
				double cur_gauge = 0;
				if (ch <= 6)
				{
					cur_gauge = m_ChVolume[ch];
				}
				else
				{
					cur_gauge = m_GroupVolume[ch - 6];
				}

				uint i = m_TimerEventTime[ch];
				m_TimerEventTime[ch] = (uint)m_Watch.ElapsedMilliseconds;
				// The millisecond difference is unsigned, and it is multiplied by the positive
				// per-millisecond step.
				cur_gauge += m_GaugeStep[ch] * (m_TimerEventTime[ch] - i);

				double max_gauge = m_FadeInMaxGauge[ch];
				if (cur_gauge >= max_gauge)
				{
					parent.m_ChStatus[ch].IsFadeIn = false;
					TimerStop(ch);
					need_update_gauge = true;
					cur_gauge = max_gauge;
				}

				//ゲージ表示を更新(GUIスレッドの場合はメッセージを使うこと）
				//	ゲージ値からボリューム値を計算し、サウンドドライバーにセットする
				SetGaugeVolume(ch, cur_gauge);
				//ゲージの移動もグループも変える必要あり
				if (need_update_gauge == true)
				{
					//MainWindowにこの関数を使って伝える。
					parent.RemoteSetChFader(ch, cur_gauge);
				}
			}
			else if (parent.m_ChStatus[ch].IsFadeOut)
			{
				//ゲージ値計算
				double cur_gauge = 0.0;
				if (ch <= 6)
				{
					cur_gauge = m_ChVolume[ch];
				}
				else
				{
					cur_gauge = m_GroupVolume[ch - 6];
				}

				uint i = m_TimerEventTime[ch];
				m_TimerEventTime[ch] = (uint)m_Watch.ElapsedMilliseconds;

				cur_gauge -= m_GaugeStep[ch] * (m_TimerEventTime[ch] - i);

				double min_gauge = m_FadeOutMinGauge[ch];
				if (cur_gauge <= min_gauge)
				{
					cur_gauge = min_gauge;
					need_update_gauge = true;
					parent.m_ChStatus[ch].IsFadeOut = false;
					TimerStop(ch);
					need_update_gauge = true;
					cur_gauge = min_gauge;
				}

				//ゲージ表示を更新(GUIスレッドの場合はメッセージを使うこと）
				//	ゲージ値からボリューム値を計算し、サウンドドライバーにセットする
				SetGaugeVolume(ch, cur_gauge);
				//ゲージの移動もグループも変える必要あり
				if (need_update_gauge == true)
				{
					//MainWindowにこの関数を使って伝える。
					parent.RemoteSetChFader(ch, cur_gauge);
				}

				// A fade-out that reaches zero also stops the channel through MainWindow. A fade
				// to a higher minimum leaves it playing.
				if (cur_gauge <= 0.0)
				{
					parent.RemoteStopCH(ch);
				}
			}
		}

		/// <summary>
		/// Forwards to Audio, which fills the min/sec/msec pairs through the ref arguments.
		/// </summary>
		public long GetPlayPos(int ch, ref int min1, ref int sec1, ref int msec1, ref int min2, ref int sec2, ref int msec2)
		{
			return audio.GetPlayPos(ch, ref min1, ref sec1, ref msec1, ref min2, ref sec2, ref msec2);
		}



		public void SetPlayPos(int ch, long pos)
		{
			audio.SetPlayPos(ch, pos);
		}

		public long GetWaveDataSize(int ch)
		{
			return audio.GetWaveDataSize(ch);
		}

		public void GetSoundLevel(ref double Llevel, ref double Rlevel)
		{
			audio.GetSoundLevel(ref Llevel, ref Rlevel);
		}

		public void SetSettingParam(double gauge1, double level1, double gauge2, double level2)
		{
			// Breakpoints are stored here and passed on to Audio.
			m_SlowVolPointLow = gauge1;
			m_SlowVolPointHigh = gauge2;
			m_SlowPointSubstVolLow = level1;
			m_SlowPointSubstVolHigh = level2;
			audio.SetSettingParam(gauge1, level1, gauge2, level2);
		}

		public void GetFormatParameter(int ch,ref int channels, ref int sample, ref int bit, ref int align)
		{
			audio.GetFormatParameter(ch, ref channels, ref sample, ref bit, ref align);
		}

		public string GetMessage()
		{
			return m_ErrorMessage;
		}
		public void ClearMessage()
		{
		}
	}
}
