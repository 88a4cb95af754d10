using System.IO;
using System.Text;
using Xunit;

namespace QMixWPF.Tests
{
    public class QSheetTests
    {
        [Fact]
        public void ReadQSheetMakesEveryRecordOfTheCsv()
        {
            string dir = TestFiles.TempDir();
            TestFiles.WriteWav(dir + "\\bell.wav", 0.1);
            TestFiles.WriteWav(dir + "\\rain.wav", 0.1);
            var source = new Source(null) { soundDevice = TestFiles.NoOutputDevice() };
            source.m_QSheetFileName = Path.Combine(dir, "sheet.csv");
            File.WriteAllText(source.m_QSheetFileName,
                "# Qシート\n" +
                dir + ",\n" +
                "2,3,\"開幕, ベル\",bell.wav,7.50,1.5,2.5,客席,3,1,1500,200,1,-4,\n" +
                "1,1,雨音,rain.wav,8.00,0,0,,0,0,0,0,0,,\n",
                Encoding.GetEncoding("SHIFT_JIS"));

            source.ReadQSheet();

            Assert.Equal(dir, source.m_WaveFileFolder);
            Assert.Equal(1, source.GetQSize(1));
            Assert.Equal(1, source.GetQSize(3));
            Record rec = source.GetQRecord(3, 0);
            Assert.Equal(2, rec.m_QNo);
            Assert.Equal(3, rec.m_CH);
            Assert.Equal("開幕, ベル", rec.m_Title);
            Assert.Equal(dir + "\\bell.wav", rec.m_WaveFilePath);
            Assert.Equal(7.5, rec.m_FaderLevel);
            Assert.Equal(1.5, rec.m_FinTime);
            Assert.Equal(2.5, rec.m_FoutTime);
            Assert.Equal("客席", rec.m_Description);
            Assert.Equal(3u, rec.m_SelGroup);
            Assert.True(rec.m_IsSeqIn);
            Assert.Equal(1500u, rec.m_AutoRunTime);
            Assert.Equal(200u, rec.m_DelayTime);
            Assert.True(rec.m_IsSelOutput);
            Assert.Equal(-4, rec.m_Pan);
            Assert.NotNull(rec.m_SoundSet.meter_reader);
            Record rain = source.GetQRecord(1, 0);
            Assert.Equal("雨音", rain.m_Title);
            Assert.False(rain.m_IsSeqIn);
            Assert.False(rain.m_IsSelOutput);
            Assert.Equal(0, rain.m_Pan);
        }
    }
}
