using System;
using NAudio.Wave;

namespace QMixWPF
{
    /// <summary>
    /// Defaults describe 16-bit, 44.1 kHz stereo with a 30 ms buffer; the byte arrays stay null
    /// until set.
    /// </summary>
    public class WAVEProperty
    {
        /// <summary>
        /// WAVの構成
        /// </summary>
        public byte[] waveformatextensible;

        /// <summary>
        /// Wave Extensibleの場合のwaveformatextensible
        /// </summary>
        public byte[] ex_waveformatextensible;

        /// <summary>
        /// チャンネル数
        /// </summary>
        public Int32 channels = 2;

        /// <summary>
        /// サンプリングレート(Hz)
        /// </summary>
        public Int32 rate = 44100;

        /// <summary>
        /// ビット数
        /// </summary>
        public Int32 bit = 16;

        /// <summary>
        /// バッファサイズ(ms)
        /// </summary>
        public Int32 bufsize = 30;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WAVEProperty()
        {

        }
    }
}
