/*
 * Converts an audio file into a temporary WAV file in one of two ways: through the Windows media
 * transcoder, or, for Ogg Vorbis, by decoding with NVorbis and writing a 16-bit PCM WAV by hand. A
 * caller starts a conversion with DecodeFile or DecodeOgg and then watches the public fields
 * IsCompleted, IsCanceled and progress_percent; destfilename holds the output path. DecodeFile
 * first opens the source and a new temp file, then prepares the transcode and starts it. Its task
 * ends once the transcode has started, not when it finishes, so the end of the work shows only in
 * those fields.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Transactions;
using Windows.Foundation;
using Windows.Media.Effects;
using Windows.Media.Transcoding;
using Windows.Media.MediaProperties;
using Windows.Security.Cryptography.Certificates;
using Windows.Storage;
using NVorbis;


namespace QMixWPF
{
    public class Decode
    {
        Windows.Storage.StorageFile ?source_strage;
        Windows.Storage.StorageFile ?dest_strage;

        public string destfilename;
        string sourcefilename;

        public bool IsCompleted;
        public bool IsCanceled;
        public double progress_percent;

        /// <summary>
        /// Task.WhenAll over the single DecodeAsync task completes when that task does and drops
        /// its bool result.
        /// </summary>
        public Task DecodeFile(string filename)
        {
            this.sourcefilename = filename;

            // ファイルのオープンとデコード

            return Task.WhenAll(
                this.DecodeAsync()
            );
        }

        async Task<bool> DecodeAsync()
        {
            // Stops when either file cannot be opened, so the transcoder never gets a null file; the
            // caller polls IsCanceled for it.
            if( await this.OpenStrageAsync() == false ) {
                this.IsCanceled = true;
                return false;
            }

            return await this.DecodingAsync();
        }

        async Task<bool> OpenStrageAsync()
        {
            try
            {
                var path = this.sourcefilename;
                this.source_strage = await Windows.Storage.StorageFile.GetFileFromPathAsync(path);
                // GetTempFileName creates an empty file on disk, which lets GetFileFromPathAsync
                // open it as the destination; the output keeps the .tmp extension.
                this.destfilename = Path.GetTempFileName();
                this.dest_strage = await Windows.Storage.StorageFile.GetFileFromPathAsync(this.destfilename);
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller sees false and DecodeAsync sets IsCanceled.
                Console.WriteLine(string.Format("Generic Exception Handler: {0}", ex.ToString()));
                return false;
            }
            return true;
        }

        async Task<bool> DecodingAsync()
        {
            // The profile fixes only the output format; the input format is read from the source
            // file.
            var profile = Windows.Media.MediaProperties.MediaEncodingProfile.CreateWav(AudioEncodingQuality.Medium);

            var transcoder = new Windows.Media.Transcoding.MediaTranscoder();
            var asyncInfo = transcoder.PrepareFileTranscodeAsync(this.source_strage, this.dest_strage, profile);

            var prepareOp = await asyncInfo;
            if (prepareOp.CanTranscode)
            {
                // The operation is not awaited, so this method returns true as soon as transcoding
                // starts, and the two handlers report the outcome.
                var transcodeOp = prepareOp.TranscodeAsync();
                transcodeOp.Progress += new AsyncActionProgressHandler<double>(this.TranscodeProgress);
                transcodeOp.Completed += new AsyncActionWithProgressCompletedHandler<double>(this.TranscodeComplete);

            }
            else
            {
                switch (prepareOp.FailureReason)
                {
                    case TranscodeFailureReason.CodecNotFound:
                        MessageBox.Show("コード変換できません（コーデックがありません）");
                        break;
                    default:
                        MessageBox.Show("コード変換できません");
                        break;
                }
                // DecodeFile hides the false result, so the polling caller learns of it here.
                this.IsCanceled = true;
                return false;
            }
            return true;
        }

        void TranscodeProgress(IAsyncActionWithProgress<double> asyncInfo, double percent)
        {
            // Percent is stored unchanged.
            this.progress_percent = percent;
        }

        void TranscodeComplete(IAsyncActionWithProgress<double> asyncInfo, AsyncStatus status)
        {
            // The status parameter is not read; the branch uses asyncInfo.Status instead.
            if (asyncInfo.Status == AsyncStatus.Completed)
            {
                // GetResults throws for an error status, so it is read only on success.
                asyncInfo.GetResults();
                // 変換終了正常終了
                this.IsCompleted = true;
            }
            else if (asyncInfo.Status == AsyncStatus.Canceled)
            {
                // 変換終了キャンセル
                this.IsCanceled = true;
            }
            else
            {
                // error 終了
                this.IsCanceled = true;
            }
        }

        /// <summary>
        /// Runs synchronously on the caller's thread and sets destfilename before decoding, so a
        /// failure still leaves a path to an empty temp .wav.
        /// </summary>
        public void DecodeOgg(string filename)
        {
            // windows.Media.MediaProperties は oggコーデック非対応

            this.destfilename = Path.GetTempFileName();
            // Swaps the extension, for example tmp1A2B.tmp to tmp1A2B.wav. File.Move throws if
            // that .wav already exists, and because this is outside the try block, the exception
            // reaches the caller.
            int pos = this.destfilename.LastIndexOf(".");
            var wavfilename = this.destfilename.Substring( 0 , pos ) + ".wav";
            File.Move( this.destfilename , wavfilename );
            this.destfilename = wavfilename;

            try
            {
                using var vorbis = new NVorbis.VorbisReader(filename);
                if (vorbis == null)
                {
                    MessageBox.Show("NVorbis起動失敗。oggファイルデコードできませんでした");
                    return;
                }

                using (FileStream fs = File.Create(this.destfilename))
                {
                    BinaryWriter writer = new BinaryWriter(fs);

                    writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
                    // The RIFF size is unknown until all samples are written, so zero is written
                    // here and patched at the end.
                    writer.Write(0);

                    writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVE")); // riff_type（4バイト）常にWAVE

                    writer.Write(System.Text.Encoding.ASCII.GetBytes("fmt ")); // チャンクID書き込み（fmt）あとスペースを入れて４バイト
                    // 18 is the 16 bytes of standard fields plus the 2-byte extension size.
                    writer.Write(18); // チャンクサイズ（4バイト）拡張部分のサイズを含むので18
                    writer.Write((short)1); // フォーマットID（2バイト）linear PCMなので常に１

                    writer.Write((short)vorbis.Channels); // チャンネル数 2byte
                    writer.Write(vorbis.SampleRate); // サンプリングレート　4byte
                    // Byte rate, for example 44100 Hz stereo gives 44100 * 2 * 2 = 176400 bytes
                    // per second.
                    writer.Write(vorbis.SampleRate * vorbis.Channels * 2); // データ速度　4byte
                    writer.Write((short)(2 * vorbis.Channels)); // ブロックサイズ 2byte
                    writer.Write((short)16); // サンプルあたりのbit数 2byte 16bit/sample
                    writer.Write((short)0); // 拡張部分のサイズ 2byte

                    long sampleNum = vorbis.TotalSamples; // 総サンプル数

                    writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
                    // The flush makes fs.Position include buffered bytes, so pos2 is the true
                    // offset of the data size field.
                    writer.Flush();
                    long pos2 = fs.Position;
                    writer.Write(0);

                    // The buffer holds a tenth of a second of interleaved values, for example
                    // 44100 / 10 * 2 = 8820 floats.
                    float[] buf = new float[vorbis.SampleRate / 10 * vorbis.Channels];
                    int size;
                    long total = 0;
                    do
                    {
                        // Returns the count of floats filled; 0 at end of stream, which ends the
                        // loop.
                        size = vorbis.ReadSamples(buf, 0, buf.Length);
                        for (int i = 0; i < size; i++)
                        { 
                            // The cast truncates toward zero, so 0.5 gives 16383; values beyond ±1
                            // are clamped, so 1.2 gives 39320, which becomes 32767.
                            int val = (int) (short.MaxValue * buf[i]);
                            if( val > short.MaxValue ) {
                                val = short.MaxValue;
                            } else if( val < short.MinValue ) {
                                val = short.MinValue;
                            }
                            writer.Write((short)val);
                        }
                        total += size;
                        // total counts interleaved values, sampleNum frames of every channel.
                        this.progress_percent = (double)total / (double)(sampleNum * vorbis.Channels) * 100.0;
                    } while (size > 0);

                    writer.Flush();
                    writer.Seek(4, SeekOrigin.Begin);
                    // Subtracts the 4-byte "RIFF" tag and this size field itself.
                    writer.Write((int)(fs.Length - 8)); // ファイルサイズ（-8）
                    writer.Seek((int)pos2, SeekOrigin.Begin);
                    // Counts the bytes after the 4-byte data size field; Seek takes an int offset,
                    // hence the cast of pos2.
                    writer.Write((int)(fs.Length - pos2 - 4));
                    writer.Flush();
                    writer.Close();

                    // Set only after both sizes are patched, so a caller seeing IsCompleted finds
                    // a finished file.
                    this.IsCompleted = true;
                    this.progress_percent = 100.0;
                }

            }
            catch (System.IO.FileNotFoundException)
            {
                // FileNotFoundException derives from IOException, so its catch has to come first
                // to be reached.
                MessageBox.Show("NVorbis FileNotFound エラー");
                this.IsCanceled = true;
            }
            catch (System.IO.IOException)
            {
                MessageBox.Show("NVorbis IO エラー");
                this.IsCanceled = true;
            }
            catch
            {
                // Any other exception, including one thrown while reading samples, ends here.
                MessageBox.Show("NVorbisエラー。oggファイルデコードできませんでした");
                this.IsCanceled = true;
            }
        }
    }
}
