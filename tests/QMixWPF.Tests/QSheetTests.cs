/*
 * Exercises Source and Record on cue sheets. ReadSheet writes short WAVs and a Shift_JIS CSV: its
 * first line is a comment, its second the WAV folder, and the rest are records. Each record holds
 * Q number, channel, title, file, fader level, m_FinTime, m_FoutTime, description, group bits,
 * sequence flag, auto-run time, delay, output flag and pan, in that order. The tests read, save
 * and reread sheets, step through cues in Q order, and add, relocate, resave and remove records.
 * They also format record fields and round-trip BGM lists.
 */
using System.IO;
using System.Text;
using Xunit;

namespace QMixWPF.Tests
{
    public class QSheetTests
    {
        /// <summary>Writes a sheet with its WAV files and reads it through Source.</summary>
        internal static Source ReadSheet(string dir, string records)
        {
            foreach (string name in new[] { "bell", "rain", "wind", "door", "bird", "car" })
            {
                TestFiles.WriteWav(dir + "\\" + name + ".wav", 0.05);
            }
            var source = new Source(null) { soundDevice = TestFiles.NoOutputDevice() };
            source.m_QSheetFileName = Path.Combine(dir, "sheet.csv");
            File.WriteAllText(source.m_QSheetFileName, "# Qシート\n" + dir + ",\n" + records,
                Encoding.GetEncoding("SHIFT_JIS"));
            source.ReadQSheet();
            return source;
        }

        [Fact]
        public void ReadQSheetMakesEveryRecordOfTheCsv()
        {
            string dir = TestFiles.TempDir();
            // The rain record names RAIN.WAV in capitals, which on a case-sensitive file system is
            // a different file from the rain.wav that ReadSheet writes, so that file is written
            // too.
            TestFiles.WriteWav(dir + "\\RAIN.WAV", 0.05);
            // The first record's quoted title keeps its comma, the blank line between the records
            // is skipped, and the rain record's empty pan field reads as 0.
            Source source = ReadSheet(dir,
                "2,3,\"開幕, ベル\",bell.wav,7.50,1.5,2.5,客席,3,1,1500,200,1,-4,\n\n" +
                "1,1,雨音,RAIN.WAV,8.00,0,0,,0,0,0,0,0,,\n");

            Assert.Equal(dir, source.m_WaveFileFolder);
            // Records are kept per channel, and GetQRecord takes a channel and an index within it:
            // channels 1 and 3 hold one record each.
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
            // A readable WAV is opened while the sheet is read, which sets meter_reader.
            Assert.NotNull(rec.m_SoundSet.meter_reader);
            Record rain = source.GetQRecord(1, 0);
            Assert.Equal("雨音", rain.m_Title);
            // For a WAV, the play file is the resolved source path itself.
            Assert.Equal(dir + "\\RAIN.WAV", rain.m_PlayFileName);
            Assert.False(rain.m_IsSeqIn);
            Assert.False(rain.m_IsSelOutput);
            Assert.Equal(0, rain.m_Pan);
        }

        [Fact]
        public void SavedSheetReadsBackWithEveryField()
        {
            string dir = TestFiles.TempDir();
            // The titles must survive CSV quoting both ways: doubled quotes, a comma inside, and a
            // leading comma. The third record has FUP in the file column and comes back as a
            // control command.
            Source source = ReadSheet(dir,
                "2,3,\"開幕 \"\"ベル\"\", 客席\",bell.wav,7.50,1.5,2.5,客席,3,1,1500,200,1,-0.5,\n" +
                "1,1,\",雨音 \"\"小\"\"\",rain.wav,8.00,0,0,,0,0,0,0,0,0.25,\n" +
                "3,7,G1 UP,FUP,6.00,4,0,,0,1,0,0,0,0,\n");
            // Saving under a new name makes the reread come only from what SaveQSheet wrote.
            source.m_QSheetFileName = Path.Combine(dir, "saved.csv");
            source.SaveQSheet();

            // A fresh Source is used, so no field can carry over from the first read.
            var reread = new Source(null) { soundDevice = TestFiles.NoOutputDevice(), m_QSheetFileName = source.m_QSheetFileName };
            reread.ReadQSheet();

            foreach (int ch in new[] { 1, 3, 7 })
            {
                Assert.Equal(1, reread.GetQSize(ch));
                Record a = source.GetQRecord(ch, 0), b = reread.GetQRecord(ch, 0);
                Assert.Equal(a.m_QNo, b.m_QNo);
                Assert.Equal(a.m_CH, b.m_CH);
                Assert.Equal(a.m_Title, b.m_Title);
                Assert.Equal(a.m_WaveFilePath, b.m_WaveFilePath);
                Assert.Equal(a.m_IsContrlCommand, b.m_IsContrlCommand);
                Assert.Equal(a.m_FaderLevel, b.m_FaderLevel);
                Assert.Equal(a.m_FinTime, b.m_FinTime);
                Assert.Equal(a.m_FoutTime, b.m_FoutTime);
                Assert.Equal(a.m_Description, b.m_Description);
                Assert.Equal(a.m_SelGroup, b.m_SelGroup);
                Assert.Equal(a.m_IsSeqIn, b.m_IsSeqIn);
                Assert.Equal(a.m_AutoRunTime, b.m_AutoRunTime);
                Assert.Equal(a.m_DelayTime, b.m_DelayTime);
                Assert.Equal(a.m_IsSelOutput, b.m_IsSelOutput);
                Assert.Equal(a.m_Pan, b.m_Pan);
            }
            Assert.Equal("開幕 \"ベル\", 客席", reread.GetQRecord(3, 0).m_Title);
            Assert.Equal(",雨音 \"小\"", reread.GetQRecord(1, 0).m_Title);
            // Pan keeps fractions such as -0.5 through the save.
            Assert.Equal(-0.5, reread.GetQRecord(3, 0).m_Pan);
            Assert.True(reread.GetQRecord(7, 0).m_IsContrlCommand);
        }

        [Fact]
        public void CueNavigationFollowsQOrderAndSkipsRecordsOutOfSequence()
        {
            Source source = ReadSheet(TestFiles.TempDir(),
                "1,1,a,bell.wav,8,0,0,,0,1,0,0,0,0,\n" +
                "3,1,b,rain.wav,8,0,0,,0,1,0,0,0,0,\n" +
                "5,1,c,wind.wav,8,0,0,,0,1,0,0,0,0,\n" +
                "2,2,d,door.wav,8,0,0,,0,1,0,0,0,0,\n" +
                "4,2,e,bird.wav,8,0,0,,0,0,0,0,0,0,\n" +
                "6,2,f,car.wav,8,0,0,,0,1,0,0,0,0,\n");

            // SetQ(2) returns 2 and leaves channel 1 (Q1, Q3, Q5) at index 1, its Q3, and channel
            // 2 (Q2, Q4, Q6) at index 0, its Q2. m_QNo holds each channel's current index, not a Q
            // number.
            Assert.Equal(2, source.SetQ(2));
            Assert.Equal(new[] { 1, 0 }, new[] { source.m_QNo[1], source.m_QNo[2] });

            // SetNextQ(2) returns 3, the next Q. Channel 2 moves from index 0 straight to index 2
            // (Q6), passing Q4, whose sequence flag is 0.
            Assert.Equal(3, source.SetNextQ(2));
            Assert.Equal(new[] { 1, 2 }, new[] { source.m_QNo[1], source.m_QNo[2] });

            // SetBackQ(3) returns 2 and restores both channels' indexes from before SetNextQ.
            Assert.Equal(2, source.SetBackQ(3));
            Assert.Equal(new[] { 1, 0 }, new[] { source.m_QNo[1], source.m_QNo[2] });

            // Q4 on channel 2 is out of sequence: the channel goes from Q2 to Q6, past its end,
            // then back to its first record.
            source.FindNextIndex(2);
            // GetQNo gives the Q number at the current index, 6, while m_QNo[2] holds index 2.
            Assert.Equal(6, source.GetQNo(2));
            source.FindNextIndex(2);
            // Index 3 equals the channel's record count, one past its last record.
            Assert.Equal(3, source.m_QNo[2]);
            source.FindNextIndex(2);
            // The next step wraps back to index 0.
            Assert.Equal(0, source.m_QNo[2]);
        }

        [Fact]
        public void AddedRecordTakesItsPlaceInQOrder()
        {
            Source source = ReadSheet(TestFiles.TempDir(),
                "1,1,a,bell.wav,8,0,0,,0,1,0,0,0,0,\n" +
                "3,1,b,rain.wav,8,0,0,,0,1,0,0,0,0,\n");

            // AddRecord places Q2 between Q1 and Q3 by Q number rather than at the end, so
            // SetNextQ(1) then moves on to 2.
            source.AddRecord(1, new Record { m_QNo = 2, m_Title = "new" });

            Assert.Equal(new[] { "a", "new", "b" }, new[] {
                source.GetQRecord(1, 0).m_Title, source.GetQRecord(1, 1).m_Title, source.GetQRecord(1, 2).m_Title });
            Assert.Equal(2, source.SetNextQ(1));
        }

        [Fact]
        public void SheetNamingAMissingFileLoadsEveryRecordWithNoAudioForIt()
        {
            Source source = ReadSheet(TestFiles.TempDir(),
                "1,1,a,bell.wav,8,0,0,,0,1,0,0,0,0,\n" +
                "2,1,b,missing.wav,8,0,0,,0,1,0,0,0,0,\n" +
                "3,1,c,rain.wav,8,0,0,,0,1,0,0,0,0,\n");

            // The record naming missing.wav is still loaded, without a reader, and the record
            // after it still opens its file.
            Assert.Equal(3, source.GetQSize(1));
            Assert.Null(source.GetQRecord(1, 1).m_SoundSet.meter_reader);
            Assert.NotNull(source.GetQRecord(1, 2).m_SoundSet.meter_reader);
        }

        [Fact]
        public void ChangeDirPlaysAWavRecordFromTheNewFolder()
        {
            Source source = ReadSheet(TestFiles.TempDir(), "1,1,a,rain.wav,8,0,0,,0,1,0,0,0,0,\n");
            string folder = TestFiles.TempDir();
            string moved = TestFiles.WriteWav(folder + "\\rain.wav", 0.05);

            // ChangeDir points the record at the same file name in the new folder, so its source
            // path, play file and open reader all change to the moved file.
            source.ChangeDir(folder);

            Record rec = source.GetQRecord(1, 0);
            Assert.Equal(moved, rec.m_WaveFilePath);
            Assert.Equal(moved, rec.m_PlayFileName);
            Assert.Equal(moved, rec.m_SoundSet.audio_file_readers[0].FileName);
        }

        [Fact]
        public void SavingACueUnderAnotherWavPlaysItAndKeepsTheOldWav()
        {
            string dir = TestFiles.TempDir();
            Source source = ReadSheet(dir, "1,1,a,bell.wav,8,0,0,,0,1,0,0,0,0,\n");

            // Giving rain.wav for the sheet's one record switches its play file and open reader to
            // rain.wav in the sheet folder, while the old bell.wav is left on disk.
            source.SaveData(1, 0, 1, 8, 0, "a", "rain.wav", "", 0, 0);

            Record rec = source.GetQRecord(1, 0);
            Assert.Equal(dir + "\\rain.wav", rec.m_PlayFileName);
            Assert.Equal(dir + "\\rain.wav", rec.m_SoundSet.audio_file_readers[0].FileName);
            Assert.True(File.Exists(dir + "\\bell.wav"));
        }

        [Fact]
        public void PlayFileIsDeletedWithItsAudioClosedAndAWavSourceNever()
        {
            string dir = TestFiles.TempDir();
            Source source = ReadSheet(dir,
                "1,1,a,bell.wav,8,0,0,,0,1,0,0,0,0,\n" +
                "2,1,b,rain.wav,8,0,0,,0,1,0,0,0,0,\n");
            // Record b plays a decoded copy, as an ogg's record does.
            Record copied = source.GetQRecord(1, 1);
            // Record b is made to play decoded.wav, which differs from its source rain.wav. It is
            // opened so that removing it has readers to close.
            copied.m_PlayFileName = TestFiles.WriteWav(Path.Combine(dir, "decoded.wav"), 0.05);
            copied.AudioOpen();

            // Index 1 is removed first; removing index 0 first would shift record b down to index
            // 0.
            source.RemoveRecord(1, 1, true);
            source.RemoveRecord(1, 0, true);

            // With true, the differing play file is deleted and every reader is cleared. Record
            // a's bell.wav, whose play file is its own source, stays.
            Assert.False(File.Exists(copied.m_PlayFileName));
            Assert.All(copied.m_SoundSet.audio_file_readers, Assert.Null);
            Assert.Null(copied.m_SoundSet.meter_reader);
            Assert.True(File.Exists(dir + "\\bell.wav"));
        }

        [Fact]
        public void RecordFormatsItsAutoRunTimeAndOutputGroups()
        {
            var rec = new Record();
            // 1:02:03.4 is 3600000 + 120000 + 3400 = 3723400 ms, and it formats back with
            // two-digit hours.
            rec.SetAtimeString("1:02:03.4");
            Assert.Equal(3723400u, rec.m_AutoRunTime);
            Assert.Equal("01:02:03.4", rec.GetAtimeString());
            // Two fields are minutes and seconds: 2:03 is 123000 ms, shown as 00:02:03.0. One
            // field is seconds: 45.5 gives 45500 ms.
            rec.SetAtimeString("2:03");
            Assert.Equal("00:02:03.0", rec.GetAtimeString());
            rec.SetAtimeString("45.5");
            Assert.Equal(45500u, rec.m_AutoRunTime);

            // 0x13 (bits 0x1, 0x2, 0x10) gives an empty string until m_IsSelOutput is true, then
            // M,G1,X. 0x124 (bits 0x4, 0x20, 0x100) gives G2,Y,ON, and 0x8 alone gives null.
            rec.m_SelGroup = 0x13;
            Assert.Equal("", rec.GetGroupString());
            rec.m_IsSelOutput = true;
            Assert.Equal("M,G1,X", rec.GetGroupString());
            rec.m_SelGroup = 0x124;
            Assert.Equal("G2,Y,ON", rec.GetGroupString());
            rec.m_SelGroup = 0x8;
            Assert.Null(rec.GetGroupString());
        }

        [Fact]
        public void BgmListFileReadsBackAndThePlaylistSkipsEntriesThatAreOff()
        {
            var source = new Source(null);
            var list = new BGMList { m_Folder = "C:\\bgm" };
            list.AddFile("a.wav", true);
            list.AddFile("b.wav", false);
            list.AddFile("c.wav", true);
            string file = Path.Combine(TestFiles.TempDir(), "list.lst");
            source.SaveBGMFile(file, list);

            BGMList read = source.OpenBGMFile(0, file);
            // The folder, all three entries and their on/off flags come back from the file.
            Assert.Equal("C:\\bgm", read.m_Folder);
            Assert.Equal(3, read.GetSize());
            Assert.Equal(new[] { true, false, true }, new[] { read.IsAlive(0), read.IsAlive(1), read.IsAlive(2) });

            // Entry 1 is off, so setting index 1 lands on 2, c.wav, joined to the folder with a
            // backslash. From 2 the next entry that is on wraps to 0, and from 0 it skips 1 to
            // reach 2.
            source.SetBGMListIndex(0, 1);
            Assert.Equal(2, source.GetCurrentBGMIndex(0));
            Assert.Equal("C:\\bgm\\c.wav", source.GetCurrentBGMFile(0));
            Assert.Equal(0, source.SetNextBGMListIndex(0));
            Assert.Equal(2, source.SetNextBGMListIndex(0));
        }
    }
}
