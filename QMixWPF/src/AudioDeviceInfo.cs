using System;

namespace QMixWPF
{
    /// <summary>
    /// 個別のデバイスの諸情報
    /// </summary>
    public class AudioDeviceInfo
    {
        /// <summary>
        /// Index 0 to 2 of the arrays below stands for the three output slots, matching
        /// soundDrivers in Record.
        /// </summary>
        public string Name;
        public string Id;
        public Guid guid;
        public string Type;

        /// <summary>
        /// デバイスの種類
        /// 
        /// wave_device = 0;
        /// 
        /// wasapi_device = 1;
        /// 
        /// asio_device = 2;
        /// </summary>
        public int dev_num;

        /// <summary>
        /// 選んでいるか
        /// </summary>
        public bool[] IsSelected = new bool[3];

        /// <summary>
        /// WASAPIの排他設定
        /// </summary>
        public bool[] IsWASAPIExclusive = new bool[3];

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AudioDeviceInfo()
        {

        }
    }
}
