/*
 * Holds a wave format's channel count, sampling rate, bit depth and alignment, each zero until
 * set.
 */
namespace QMixWPF
{
	public class WaveFormatItem
	{
		public int channels = 0;          // チャンネル数
		public int sample = 0;            // サンプリング周波数
		public int bit = 0;               // 量子化ビット数
		public int align = 0;
	}
}
