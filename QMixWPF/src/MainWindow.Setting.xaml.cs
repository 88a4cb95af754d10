using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;



namespace QMixWPF
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
		/// <summary>
		/// These delegates only fix callback signatures for timer work; marshal invocations onto
		/// the window's dispatcher before they touch controls.
		/// </summary>
		public delegate void TimerOnAutoRunStop();
		public delegate void TimerOnAutoRunRestart();
		public delegate void TimerOnAutoRunRun();

		/// <summary>
		/// The ch argument is zero based, so 0 is CH1, matching the seven-slot per-channel arrays
		/// in Setting.
		/// </summary>
		public delegate void TimerPlayStartCH(int ch);      // CH[0:CH1] 再生開始
		/// <summary>
		/// The gauge argument carries the current fade position for channel ch while IsFadeIn or
		/// IsFadeOut is set.
		/// </summary>
		public delegate void TimerFading(int ch, double gauge);  // IsFadeIn, IsFadeOut 処理
		public delegate void TimerStopCH(int ch);     // chを再生停止
		public delegate void TimerOnCallPreQ();      // 前のQを指定して Call
		public delegate void TimerOnCallNextQ(); // 次のQを指定して Call
		public delegate void TimerOnQStart();
		public delegate void TimerOnStopAll();
		public delegate void TimerFindNextChIndex(int ch);
		public delegate void TimerCallQNo(double rq);

		public delegate void TimerSetCrossFader(double gauge); // クロスフェーダースライダー位置でボリューム変更

    }

	/// <summary>
	/// Flags for one channel's playback state; nothing here stops IsPlay and IsPause being set
	/// together, so callers must keep them consistent.
	/// </summary>
	public class ChStatus
	{
		public bool IsOpen;       // 音声ファイル読込完了追加 
		public bool IsPlay;       // 再生中
		public bool IsPause;      // ポーズ中
		public bool IsFadeIn;     // フエードイン実行中
		public bool IsFadeOut;    // フエードアウト実行中
		/// <summary>
		/// A Stop during the delay clears this and cancels the pending start.
		/// </summary>
		public bool IsWaiting;    // ディーレイ待ち中（ディーレイ途中の Stop でキャンセルとする）
		public bool IsNextQStart; // 次のLインポイントによるスタートが既に予約済みか？
		public bool IsSkipQ;      // Q リスト再生停止中判定 
		/// <summary>
		/// Starts true, unlike the other flags, so a new channel begins as if the progress bar were
		/// being dragged.
		/// </summary>
		public bool IsProgressDragging = true; // タイマーカウンタバー操作中判定
		public bool IsBGM;        // BGM ch 判定
	}

	/// <summary>
	/// Saved mixer settings; the per-channel arrays hold seven slots indexed from 0 for CH1, and
	/// the group arrays hold three for G1 to G3.
	/// </summary>
	public class Setting
	{
		public bool m_IsRead;
		public string m_Version = Const.Version;   // Quick Mixer 機能変更毎にバージョンが変わり代入される。
		public double m_MasterVolume = 8;  // マスターフェーダー値。
		public double[] m_GroupVolume = new double[3]; // [0:G1, 1:G2, 2:G3] 3グループのボリューム値。
		public double[] m_ChVolume = new double[7]; // [0:CH1] チャンネルフェーダーのボリューム値。
		/// <summary>
		/// Bit 0 is G1, bit 1 G2 and bit 2 G3, so a value of 5 puts the channel in G1 and G3.
		/// </summary>
		public uint[] m_MemberGroup = new uint[7]; // [0:CH1]　ビットフラグ [X][X][X][X][X][G3][G2][G1] グループ所属設定。
		/// <summary>
		/// Bit 0 is crossfader side CH1 and bit 1 side CH2; 3 assigns both sides.
		/// </summary>
		public uint[] m_MemberCross = new uint[7]; // [0:CH1]　ビットフラグ [X][X][CH2][CH1] クロスフェーダー所属設定。
		public uint[] m_MemberCrossGroup = new uint[3]; // [0:G1, 1:G2, 2:G3] 3グループの クロスグループ所属設定。
		public bool[] m_MemberMaster = new bool[3];     // [0:G1, 1:G2, 2:G3] 3グループの マスター所属設定。
		public bool[] m_MemberMasterCH = new bool[7];   // [0:CH1] チャンネルフェーダーの マスター所属設定。
		public double m_CrossVolume;  // クロスフェーダーボリューム
		public bool[] m_Output = new bool[3]; // [0:A, 1:B, C] デバイス出力設定

		public double[] m_FaderPan = new double[7]; // [0:CH1] 各チャンネルフェーダースライダー[パン]設定
		public bool IsAutoNextQ = true;        // オートでQを進行させるか？
		public string m_OpenFileFolder;  // 読込・保存時のオープンフォルダー
		public double m_BGMVolume = 8;        // BGM ボリューム
		public double m_BGMFOutTime = 10;     // BGM フェードアウトタイム

		///<summary>[0:A,1:B,2:C] 出力デバイス管理用。</summary>
		public AudioDeviceInfo[] m_AudioDevInfo = new AudioDeviceInfo[3];

		///<summary>使用 BGMListXmlFile 名を保存</summary>
		public string m_BGMListFileName;

		/// <summary>
		/// FillDataMod()[OutputManager.cs] の割込みテストに使用
		/// </summary>
		public int m_DataBlockSizeByTime = 10;        // [10:1 msec] データーブロック区間

		/// <summary>
		/// FillDataThread()[OutputManager.cs] の割込みテストに使用
		/// </summary>
		public int m_PrepareDataBlockSizeByTime = 10; // [10:1 msec] 準備区間

		#region 付属設定
		/// <summary>
		/// The high and low point pairs are read as pairs; change a point and its substitute value
		/// together.
		/// </summary>
		public double m_SlowVolPointHigh = 2.0;       // TX Vol 高速スローフェード区間における標準 VolH 置き換えポイント指定
		public double m_SlowPointSubstVolHigh = 0.2;  // TX Vol 高速スローフェード区間における TX Vol の置き換え値指定
		public double m_SlowVolPointLow = 1.0;        // TX Vol 低速スローフェード区間における標準 VolH 置き換えポイント指定
		public double m_SlowPointSubstVolLow = 0.1;   // TX Vol 低速スローフェード区間における TX Vol の置き換え値指定
		#endregion

		public bool m_IsQListAutoScroll = true; // QリストキューCHをリスト中央に保つ設定
		/// <summary>
		/// Only used when m_IsQListAutoScroll is true.
		/// </summary>
		public int m_QListDispBackRecord = 5;   // CH1 記録 で QリストキューCHをリストセンター「5レコード前に表示」させる設定
	}
}
