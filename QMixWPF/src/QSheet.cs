/*
 * Keeps a list of Record cue rows in which each record's list index is the qno that every public
 * method takes. CreateRecord splits the given filename into a bare name and a full wave path,
 * flags reserved control names, sets the sound device and then opens the audio before appending.
 * SaveRecord rewrites an existing record in place, and SetSoundDriver moves one to another device.
 * Most index-based getters check the range first and answer null, "", 0 or false when qno is out
 * of range. GetSeqIn and IsEmptyFileName answer true instead. Sorting restores cue-number order,
 * and CloseQSheet closes every record's audio and deletes its play file before emptying the list.
 */
using System;
using System.Collections.Generic;

namespace QMixWPF
{
    /*
    シートクラス
    シートは一覧となるリスト表を表す
    主なメンバーはリストクラス
    QNoで整列している
    */
    public class QSheet         // class for front-end
    {
        public int m_CH;
        //------------------
        public void CloseQSheet()
        {
            // Each record has its audio closed and its play file deleted before the list is
            // cleared, so GetRecordSize returns 0 after this call.
            DestroyAllRecord();
        }
        //------------------
        //	レコードの作成
        public void CreateRecord(
            double q,
            int	ch,
            string	title,
            string	dir,
            string filename,
            string	playfile,
            double	gauge,
            double	pan,
            string	description,
            double	fintime,
            double	fouttime,
            uint    atime,
            uint    group,
            bool	is_output,
            bool	seq,
            uint    dtime,
            SoundDevice sd
            )
        {
            // A filename containing a backslash is treated as a full path. Otherwise it is a bare
            // name joined onto dir.
            int index = filename.LastIndexOf('\\');
            string fname;
            string wave_file_path;
            if (index >= 0)
            {
                // For example, "C:\snd\a.wav" has its last backslash at index 6, giving fname
                // "a.wav", while the whole string stays as the wave path.
                fname = filename.Substring(index + 1);
                wave_file_path = filename;
            }
            else
            {
                fname = filename;
                // For example, dir "D:\cue" with filename "b.wav" gives the wave path
                // "D:\cue\b.wav".
                wave_file_path = dir + "\\" + filename;
            }

            Record record = new Record();

            record.m_QNo = q;
            record.m_CH = ch;
            record.m_Title = title;
            record.m_WaveFilePath = wave_file_path;
            record.m_WaveFileName = fname;
            record.m_PlayFileName = playfile;
            // Some reserved filenames, such as "STOP" or "FIN", mark a control cue rather than an
            // audio file.
            record.m_IsContrlCommand = CheckCommand(fname);
            record.m_Description = description;
            record.m_FaderLevel = gauge;
            record.m_Pan = pan;
            record.m_FinTime = fintime;
            record.m_FoutTime = fouttime;
            record.m_SelGroup = group;
            record.m_IsSelOutput = is_output;
            record.m_IsSeqIn = seq;
            record.m_AutoRunTime = atime;
            record.m_DelayTime = dtime;

            record.SetSoundDevice(sd);
            // The sound device has to be set before AudioOpen, since opening the audio uses it.
            record.AudioOpen(playfile);

            // The record goes at the end of the list whatever its cue number, so the list is in
            // cue-number order again only after Sorting runs.
            m_Record.Add(record);
        }

        //--------------------------------------
        private void DestroyAllRecord()
        {
            // The loop variable is a list position. It is not a cue number.
            for (int qno = 0; qno < m_Record.Count; qno++)
            {
                Record rec = m_Record[qno];
                // Closing comes before deletion here, in the same order DeletePlayFile(int) uses
                // for a single record.
                rec.AudioClose();
                rec.DeletePlayFile();
            }
            m_Record.Clear();
        }
        //---------------------------------------------
        //	レコードの再作成
        public void SaveRecord(
            int qno,
            double rq,
            int	ch,
            string	title,
            string	dir,
            string	filename,
            string playfile,
            double	gauge,
            double	pan,
            string	description,
            double	fintime,
            double	fouttime
            )
        {
            // An out-of-range qno makes this method a no-op.
            if (qno < 0 || qno >= m_Record.Count)
            {
                return;
            }

            var rec = m_Record[qno];
            // The old play file name is taken before the fields are overwritten, because it
            // decides later whether the audio must be reopened.
            var org_play_file = rec.m_PlayFileName;

            int index = filename.LastIndexOf('\\');
            string fname;
            string wave_file_path;
            if (index >= 0)
            {
                // When a full path lies directly in dir, only the bare name is stored. A path
                // elsewhere keeps the whole string as the name.
                if (filename.Substring(0, index) == dir)
                {
                    // For example, dir "D:\cue" and filename "D:\cue\c.wav" give index 6 and a
                    // prefix "D:\cue" equal to dir, so fname becomes "c.wav".
                    fname = filename.Substring(index + 1);
                }
                else
                {
                    // A name kept as a full path still contains a backslash, so ChangeDir later
                    // leaves this record unchanged, and CheckCommand cannot match it to a reserved
                    // name.
                    fname = filename;
                }
                wave_file_path = filename;
            }
            else
            {
                fname = filename;
                wave_file_path = dir + "\\" + filename;
                // A bare play file name that equals the wave file name is given the same dir-based
                // full path.
                if (filename == playfile)
                {
                    playfile = wave_file_path;
                }
            }

            // Only the fields below are rewritten. The group, output flag, sequence flag, auto-run
            // time and delay time keep the values set when the record was created.
            rec.m_QNo = rq;
            rec.m_CH = ch;
            rec.m_Title = title;
            rec.m_WaveFilePath = wave_file_path;
            rec.m_WaveFileName = fname;
            rec.m_PlayFileName = playfile;
            rec.m_IsContrlCommand = CheckCommand(fname);
            rec.m_Description = description;
            rec.m_FaderLevel = gauge;
            rec.m_Pan = pan;
            rec.m_FinTime = fintime;
            rec.m_FoutTime = fouttime;

            // The audio is reopened only when the play file has changed. Otherwise only the pan is
            // reapplied to the open audio.
            if (org_play_file != playfile)
            {        // 前とファイルが違う場合は、開き直す
                rec.AudioOpen(playfile);
            }
            else
            {
                rec.AudioPan();
            }
        }

        //-------
        public void SetSoundDriver(int qno, SoundDevice sd)
        {
            // An out-of-range qno is ignored, and the record keeps its current device and open
            // audio.
            if (qno >= 0 && qno < m_Record.Count)
            {
                var rec = m_Record[qno];
                // The audio is closed before the device changes and reopened afterwards on the new
                // device.
                rec.AudioClose();
                rec.SetSoundDevice(sd);
                rec.AudioOpen(rec.m_PlayFileName);
            }
        }

        private bool CheckCommand(string fname)
        {
            // The comparison is exact and case-sensitive, and it is made against the bare name, so
            // a name with different case or any path prefix is not a control cue.
            if (fname == Const.KEY_STOP
            || fname == Const.KEY_FIN
            || fname == Const.KEY_FOUT
            || fname == Const.KEY_FUP
            || fname == Const.KEY_FDOWN
            || fname == Const.KEY_PAUSE
            || fname == Const.KEY_CONT
            || fname == Const.KEY_DOWN
            || fname == Const.KEY_UP)
            {
                return true;
            }
            return false;
        }
        //---
        public int GetRecordSize()
        {
            return m_Record.Count;
        }

        public Record GetRecord(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return null;
            }
            return m_Record[qno];
        }

        public void AddRecord(Record record)
        {
            // The record is appended as given, without opening audio or re-sorting, so the caller
            // decides whether Sorting is needed.
            m_Record.Add(record);
            return;
        }

        /// <summary>
        /// By default the record's play file is deleted before the record is removed. Pass false
        /// when moving a record elsewhere.
        /// </summary>
        public void RemoveRecord(int qno, bool is_delete=true)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return;
            }
            if (is_delete)
            {
                // DeletePlayFile(int) closes the record's audio before deleting its play file, the
                // same order CloseQSheet uses.
                DeletePlayFile(qno);
            }
            // RemoveAt shifts every later record down one place, so qno values above the removed
            // one each drop by one.
            m_Record.RemoveAt(qno);
            return;
        }

        public double GetQNo(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return 0.0;
            }
            return m_Record[qno].m_QNo;
        }

        public string GetTitle(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return "";
            }
            return m_Record[qno].m_Title;
        }

        public uint GetSelGroup(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return 0;
            }
            return m_Record[qno].m_SelGroup;
        }

        public bool IsSetSelGroup(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return false;
            }
            return m_Record[qno].m_IsSelOutput;
        }

        public double GetFaderLevel(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return 0;
            }
            return m_Record[qno].m_FaderLevel;
        }

        public double GetPanLevel(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return 0;
            }
            return m_Record[qno].m_Pan;
        }

        public string GetDescription(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return "";
            }
            return m_Record[qno].m_Description;
        }

        /// <summary>
        /// An out-of-range index reports true here, unlike the other getters, which return false, 0
        /// or null.
        /// </summary>
        public bool GetSeqIn(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return true;
            }
            return m_Record[qno].m_IsSeqIn;
        }

        public void SetSeqIn(int qno, bool seq)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return;
            }
            m_Record[qno].m_IsSeqIn = seq;
        }

        public uint GetDelayTime(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return 0;
            }
            return m_Record[qno].m_DelayTime;
        }

        public void SetDelayTime(int qno, uint dtime)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return;
            }
            m_Record[qno].m_DelayTime = dtime;
        }

        public double GetFInTime(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return 0;
            }
            return m_Record[qno].m_FinTime;
        }

        public double GetFOutTime(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return 0;
            }
            return m_Record[qno].m_FoutTime;
        }

        public string GetWaveFilePath(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return null;
            }
            return m_Record[qno].m_WaveFilePath;
        }

        public string GetWaveFileName(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return null;
            }
            return m_Record[qno].m_WaveFileName;
        }

        public string GetPlayFilePath(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return null;
            }
            return m_Record[qno].m_PlayFileName;
        }

        public string GetWaveFileExt(int qno)
        {
            var fname = GetWaveFileName(qno);
            if (fname == null)
            {
                return null;
            }

            // For example, "Song.OGG" has its dot at index 4, giving the extension "ogg" in lower
            // case. A name with no dot gives "".
            int index = fname.LastIndexOf('.');
            string ext = "";
            if (index >= 0)
            {
                ext = fname.Substring(index + 1).ToLower();
            }

            return ext;
        }

        public bool IsWaveFileCompressed(int qno)
        {
            // An out-of-range qno makes ext null, which compares unequal to "ogg", so the method
            // returns false.
            var ext = GetWaveFileExt(qno);
            // Only the extension "ogg", in any case, counts as compressed.
            if (ext == "ogg")
            {
                return true;
            }

            return false;
        }

        public bool IsCtrlCommand(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return false;
            }
            return m_Record[qno].m_IsContrlCommand;
        }

        public bool IsExistFile(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return false;
            }
            // File.Exists returns false rather than throwing when the path is empty, malformed or
            // not accessible.
            return System.IO.File.Exists(GetWaveFilePath(qno));
        }

        public bool IsEmptyFileName(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return true;
            }
            // GetWaveFilePath is non-null here because qno has already been range-checked.
            var fname = GetWaveFilePath(qno);
            // A path made only of spaces trims to length 0 and counts as empty, just as an
            // out-of-range index does.
            fname = fname.Trim(); // remove spaces
            return fname.Length <= 0;
        }

        public uint GetAutoRunTime(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return 0;
            }
            return m_Record[qno].m_AutoRunTime;
        }
        public void ChangeDir(int qno, string new_dir)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return;
            }

            var rec = m_Record[qno];
            var fname = rec.m_WaveFileName;
            // Stored wave file names are bare, so a backslash here leaves the record unchanged.
            var index = fname.LastIndexOf('\\');
            if (index >= 0)
            {
                return;     // このケースはあり得ない
            }
            else
            {
                // A play file that is the wave file itself moves with it; a decoded copy is made
                // again by the caller.
                if (rec.m_PlayFileName == rec.m_WaveFilePath)
                {
                    // For example, new_dir "F:\show" with fname "a.wav" gives "F:\show\a.wav" for
                    // both the play path and the wave path.
                    rec.m_PlayFileName = new_dir + "\\" + fname;
                }
                // The wave path is always rebuilt from the bare name, and the old directory is
                // dropped.
                rec.m_WaveFilePath = new_dir + "\\" + fname;
            }
        }
        public void DeletePlayFile(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return;
            }
            m_Record[qno].AudioClose();
            m_Record[qno].DeletePlayFile();
        }
        public void SetPlayFile(int qno, string playfile)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return;
            }
            // Only the stored name changes and the open audio stays as it was. SaveRecord later
            // compares its play file against this value to decide whether to reopen.
            m_Record[qno].m_PlayFileName = playfile;
        }
        public SoundSet GetSoundSet(int qno)
        {
            if (qno < 0 || qno >= m_Record.Count)
            {
                return null;
            }
            return m_Record[qno].m_SoundSet;
        }

        /// <summary>
        /// This is an insertion sort by cue number. Equal cue numbers keep their order, because the
        /// comparison is a strict less-than.
        /// </summary>
        public void Sorting()
        {
            // リスト一般の整列を行う (QNoで)
            if (m_Record.Count <= 1)
            {
                return; // 整列不要
            }

            // For example, cue numbers [2, 1, 1.5] become [1, 2, 1.5] when i is 1, then [1, 1.5,
            // 2] when i is 2, with 1.5 inserted before 2 at j equal to 1.
            for (int i = 1; i < m_Record.Count; i++)
            {
                //--- 前と入れ替わるまで
                var rec1 = m_Record[i];
                for (int j = 0; j < i; j++)
                {
                    var rec0 = m_Record[j];
                    // Entries before i are already in order, so the first one with a larger cue
                    // number is where rec1 belongs, and equal numbers stay ahead of it.
                    if (rec1.m_QNo < rec0.m_QNo)
                    {
                        // Entries j through i-1 move one place right, which overwrites slot i.
                        // That is harmless because rec1 was already read from it.
                        for (int k = i; k > j; k--)
                        {
                            m_Record[k] = m_Record[k - 1];
                        }
                        m_Record[j] = rec1;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A record's position in this list is the qno used by every public method, and after
        /// Sorting it follows ascending cue number.
        /// </summary>
        private List<Record> m_Record                 // リスト
                                = new List<Record>();
    }
}
