/*
 * Keeps the cue sheets for nine channels, indices 0 to 8, plus the BGM playlists, and moves each
 * channel's current position through them. A Q sheet is read from and written to a Shift_JIS
 * comma-separated file. Its first line is the sound folder, and each later line becomes a record
 * through CreateRecord, which resolves bare names against that folder and picks a play file. m_QNo
 * holds each channel's list index, which most getters read and the navigation methods move. Files
 * that need decoding become play files through the parent window. BGM lists use a similar text
 * format and are walked by index, skipping entries that are not alive.
 */
namespace QMixWPF
{
    using System;
    using System.IO;
    using System.Text;

    //============================
    // QMixWPF
    // パス制御クラス
    //============================
    internal class Source
    {
        // ソース素材との関係
        public string m_WaveFileFolder = null;      // Y 音声ファイルハードディクスフォルダ名
        /// <summary>
        /// ReadQSheet and SaveQSheet return at once while this is null. The folder field above
        /// comes from the first path CreateRecord sees or from a Q sheet's first data line, and
        /// bare file names are joined to it.
        /// </summary>
        public string m_QSheetFileName = null;     // Y QSheetファイル名
        /// <summary>
        /// The parent window decodes compressed files into play files and shows the error messages
        /// of the Q sheet reader and writer.
        /// </summary>
        private MainWindow parent;       // Y 親ウィンドウ
        /// <summary>
        /// Records created through AddNewFile and ReadQSheet get this device, and SaveData and
        /// ChangeDir reattach it. SetSoundDrivers replaces it.
        /// </summary>
        public SoundDevice soundDevice = null;      // Y 再生クラス

        /// <summary>
        /// Holds one QSheet per channel index, 0 to 8. Most methods index it by channel directly,
        /// so it must hold nine entries whenever they run: CreateQSheet builds them and
        /// ClearAllQSheet empties the list.
        /// </summary>
        private System.Collections.Generic.List<QSheet> m_QSheet = new System.Collections.Generic.List<QSheet>();  // Y Qシート（音声ソース情報）
        /// <summary>
        /// Holds a list position per channel, not a Q number. A value equal to the channel's record
        /// count means past the end, and the bounds-checked getters return 0 or false for it.
        /// </summary>
        public int[] m_QNo = new int[9];            // Y １～８専用番号
        /// <summary>
        /// BGM playlists for channels 0 to 6. An entry stays null until OpenBGMFile or AddBGMFile
        /// fills it.
        /// </summary>
        public BGMList[] m_BGMList = new BGMList[7];   // BGM専用リスト

        // SHIFT_JIS のQシートを読み書きするためにコードページを登録する
        static Source()
        {
            // Without this registration, GetEncoding("SHIFT_JIS") fails on .NET Core and later,
            // which ship only a few encodings by default.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        //
        // コンストラクタ
        //
        public Source(MainWindow parent)
        {
            // 親のウィンドウオブジェクトポインタ
            this.parent = parent;

            // The sheets exist from construction, so lookups by channel work before any file is
            // read.
            CreateQSheet();
        }
        //
        // Qシートの作成
        //
        public void CreateQSheet()
        {
            //
            // Qシート生成
            //
            for (int ch = 0; ch <= 8; ch++)
            {
                // CreateQSheet appends to the list, so it must follow ClearAllQSheet, as in
                // ReadQSheet. Otherwise the new sheets land after index 8 and the old ones stay in
                // use.
                QSheet qsheet = new QSheet();
                m_QSheet.Add(qsheet);
            }
        }
        //
        // 各チャンネルの音声ファイルリストを作成
        //  ch          チャンネル番号
        //  rq          Q番号
        //
        public void CreateRecord(int ch, double rq, double gauge, double pan, string title, string path, string description, double fintime, double fouttime, uint atime, uint group, bool is_output, bool seq, uint dtime, SoundDevice sd)
        {
            // The last backslash splits the folder from the file name. A value of -1 means the
            // path is a bare name.
            int p = path.LastIndexOf('\\');
            // 最初(ファイル名のみ)
            if (m_WaveFileFolder == null)
            {
                // 音声ハードディスク名を求める
                m_WaveFileFolder = path;
                // The first path seen defines the folder: "D:\snd\a.wav" makes it "D:\snd". A bare
                // name with no backslash becomes the folder itself.
                if (p >= 0)
                {
                    m_WaveFileFolder = path.Substring(0, p);
                }
            }
            else
            {
                // ハードディスクから検索
                if (p < 0)
                {
                    // Later bare names are resolved against the folder, so with folder "D:\snd",
                    // "b.wav" becomes "D:\snd\b.wav". A path that contains a backslash is kept as
                    // given.
                    path = m_WaveFileFolder + "\\" + path;
                }
            }
            // The play file is chosen from the resolved path. It is null for extensions
            // CreatePlayFile does not list.
            string play = CreatePlayFile(path);

            // 一時ファイル名と演奏オブジェクトの作成 wx
            m_QSheet[ch].CreateRecord(rq, ch, title, m_WaveFileFolder, path, play, gauge, pan, description, fintime, fouttime, atime, group, is_output, seq, dtime, sd); // wx 演奏オブジェクト作成 wx
        }
        //
        // 演奏ファイルの作成
        //
        public string CreatePlayFile(string path)
        {
            // The result stays null when no dot follows the first character or when the extension
            // is not one of those below.
            string playpath = null;
            int p = path.LastIndexOf('.');
            // The test is p > 0 rather than p >= 0, so a name whose only dot is its first
            // character gets no extension.
            if (p > 0)
            {
                // The extension is compared in lower case, so ".WAV" and ".wav" take the same
                // branch.
                string ext = path.Substring(p + 1).ToLower();
                if (ext == "wav")
                {
                    playpath = path;
                }
                else if (ext == "mp3" || ext == "m4a" || ext == "flac" || ext == "alac" || ext == "wma")
                {
                    // These formats are played straight from the source file, with no intermediate
                    // file.
                    playpath = path;
                }
                else if (ext == "ogg")
                {
                    // Ogg is decoded synchronously by the parent window, and the decoded file's
                    // path becomes the play file.
                    playpath = parent.DecodeFile(path, true);
                }
            }

            return playpath;
        }
        //
        // データ修正
        //
        public async void SaveData(int ch, int qno, double rq, double gauge, double pan, string title, string path,
            string description, double fintime, double fouttime)
        {
            // This method is async void, so the caller regains control at the first await and
            // cannot observe completion or exceptions. The sort at the end can therefore run after
            // the caller has already read the sheet.
            QSheet sheet = m_QSheet[ch];
            string play = sheet.GetPlayFilePath(qno);
            // The file counts as unchanged when path matches either the stored name or the stored
            // full path, so passing back either form leaves the play file alone.
            if (path != sheet.GetWaveFileName(qno) && path != sheet.GetWaveFilePath(qno))
            {
                // The old play file goes while the record still names its old file, so a WAV that is
                // its own play file is spared. The new file plays itself; an ogg waits for its copy.
                sheet.DeletePlayFile(qno);
                // For example, "x.ogg" gives null here and "x.mp3" gives the path itself.
                play = path.EndsWith(".ogg", StringComparison.OrdinalIgnoreCase) ? null : path;
            }
            // SaveRecord stores the new values, and the compressed check below reads the record as
            // it stands after this save.
            sheet.SaveRecord(qno, rq, ch, title, m_WaveFileFolder, path, play, gauge, pan, description, fintime, fouttime);

            if (sheet.IsWaveFileCompressed(qno))
            {
                // original is read back after the save. A new play file is built when it differs
                // from the path argument or when no play file was kept above.
                string original = sheet.GetWaveFilePath(qno);
                if (original != path || play == null)
                {
                    // Any play file still recorded is removed before a new one is decoded from
                    // original.
                    sheet.DeletePlayFile(qno);

                    // The second DecodeFileAsync argument is true only for ogg, matching the
                    // synchronous call in CreatePlayFile.
                    if (sheet.GetWaveFileExt(qno) == "ogg")
                        play = await parent.DecodeFileAsync(original, true);
                    else
                        play = await parent.DecodeFileAsync(original, false);

                    // The decoded path is stored first, and then SetSoundDriver hands the record
                    // the current device.
                    sheet.SetPlayFile(qno, play);
                    sheet.SetSoundDriver(qno, soundDevice);
                }
            }

            // Sorting follows the awaits, so it runs only after any decode has finished.
            sheet.Sorting();
        }
        //
        // ファイルの追加(ドロップ時)
        //
        public void AddNewFile(string fname, int ch = -1)
        {
            // Only a channel index of 0 or more adds a record. The default of -1 makes the call do
            // nothing.
            if (ch >= 0)
            {
                // ﾊﾟｽとﾌｧｲﾙ名
                string wname;
                // The title is the file name without its folder and extension, so "C:\a\song.mp3"
                // gives "song".
                int p = fname.LastIndexOf('\\');
                wname = fname;
                if (p >= 0)
                {
                    wname = fname.Substring(p + 1);
                }
                p = wname.LastIndexOf('.');
                if (p >= 0)
                {
                    wname = wname.Substring(0, p);
                }
                // The new record goes one above the Q number at the last list position, so it gets
                // 12 when that record is Q 11. An empty channel starts at 1.
                double rq = GetLastQNo(ch) + 1;
                // Defaults: gauge 8, pan 0, empty description, no fades, no auto-run or delay,
                // group 0, not output, and in sequence.
                CreateRecord(ch, rq, 8, 0, wname, fname, "", 0, 0, 0, 0, false, true, 0, soundDevice);
            }
        }
        //
        //  サウンドドライバ設定
        //
        public void SetSoundDrivers(SoundDevice sd)
        {
            // The device is stored first so that records added later also get it.
            soundDevice = sd;
            // Only channels 1 to 6 are rebound. Records on channels 0, 7 and 8 keep their old
            // device.
            for (int ch = 1; ch <= 6; ch++)
            {
                for (int q = 0; q < GetQSize(ch); q++)
                {
                    // Each record is closed, given the new device and reopened, in that order, so
                    // playback on the old device stops before the device changes.
                    Record rec = GetQRecord(ch, q);
                    // ★ 現在の再生を停止
                    rec?.AudioClose();

                    // ★ 再生デバイスを新しのに変更
                    rec?.SetSoundDevice(soundDevice);

                    // ★ 再生オブジェクトを再作成
                    rec.AudioOpen();
                }
            }
        }
        //
        // QシートのQリストサイズを返す
        //
        public int GetQSize(int ch)
        {
            // Returns 0 while the sheet list is empty, as between ClearAllQSheet and CreateQSheet.
            // A channel index above 8 still throws.
            if (m_QSheet == null || m_QSheet.Count == 0) return 0;
            return m_QSheet[ch].GetRecordSize();
        }
        //
        // 現在のQシートからRecord取り出し
        //
        public Record GetQRecord(int ch, int qno)
        {
            // qno is a list position, not a Q number.
            Record m_Record = m_QSheet[ch].GetRecord(qno);
            return m_Record;
        }
        //
        // 録音ファイルをQリストに追加
        //
        public void AddRecord(int ch, Record record)
        {
            // Sorting right after the add keeps the channel ordered, which GetLastQNo and the Q
            // navigation read by list position.
            m_QSheet[ch].AddRecord(record);
            m_QSheet[ch].Sorting();
        }
        //
        // ファイルの削除
        //
        public void RemoveRecord(int ch, int qno, bool is_delete = true)
        {
            // is_delete is only passed on to QSheet.RemoveRecord.
            m_QSheet[ch].RemoveRecord(qno, is_delete);
        }
        //
        // x 現在の音源ファイルパス取得 X
        //
        public string GetWaveFilePath(int ch)
        {
            // Like the other current-record getters, this reads the record at m_QNo with no bounds
            // check of its own. How the past-the-end position is handled is left to QSheet.
            int qno = m_QNo[ch];
            return m_QSheet[ch].GetWaveFilePath(qno);
        }
        //
        // x 実際の演奏音源ファイルの取得
        //
        public string GetPlayFilePath(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].GetPlayFilePath(qno);
        }
        //
        // x 現在の演奏可能ファイル名取得
        //
        public string GetWaveFileName(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].GetWaveFileName(qno);
        }
        //
        // x 現在の演奏可能ファイル拡張子取得
        //
        public string GetWaveFileExt(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].GetWaveFileExt(qno);
        }
        //
        // パス＋ファイル名の存在確認
        //
        public bool IsExistFile(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].IsExistFile(qno);
        }
        //
        // ファイル名なしか？
        //
        public bool IsEmptyFileName(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].IsEmptyFileName(qno);
        }
        //
        // 音源の再生オブジェクト取り出し wx
        //
        public SoundSet GetSoundSet(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].GetSoundSet(qno);
        }
        //
        // ハードディスク名の変更
        //
        public async void ChangeDir(string dir)
        {
            // Channels 0 to 6 are rewritten, while 7 and 8 keep their paths. Because the method is
            // async void, the caller resumes at the first decode, and records are then handled one
            // after another.
            for (int ch = 0; ch <= 6; ch++)
            {
                QSheet qsheet = m_QSheet[ch];
                for (int qno = 0; qno < qsheet.GetRecordSize(); qno++)
                {
                    // ★ ダミー表示ファイルではないとき
                    if (!qsheet.IsCtrlCommand(qno))
                    {
                        // The path is taken before ChangeDir so that the old and new source paths
                        // can be compared.
                        string path = qsheet.GetWaveFilePath(qno);
                        qsheet.ChangeDir(qno, dir);

                        // 圧縮ファイルの時は演奏ファイルの再設定が必要
                        if (qsheet.IsWaveFileCompressed(qno))
                        {
                            // Here play is the new source path, not a play file. It is what gets
                            // decoded.
                            string play = qsheet.GetWaveFilePath(qno);
                            string ext = qsheet.GetWaveFileExt(qno);
                            bool isogg = false;
                            if (ext == "ogg")
                                isogg = true;
                            // Only a record whose path actually changed is decoded again. When the
                            // new folder yields the same path, the play file stays.
                            if (play != path)
                            {
                                qsheet.DeletePlayFile(qno);


                                string play1 = null;
                                // Decoding happens only if the source exists in the new folder.
                                // Otherwise the play file is set to null.
                                if (qsheet.IsExistFile(qno))
                                {
                                    play1 = await parent.DecodeFileAsync(play, isogg);
                                }
                                qsheet.SetPlayFile(qno, play1);
                            }
                        }
                        // The record's audio is opened again on its play file in the new folder.
                        qsheet.SetSoundDriver(qno, soundDevice);
                    }
                }
            }
        }
        //
        // 音声ソース(Qシート)の読み込み
        //
        public void ReadQSheet()
        {
            // With no Q sheet file name there is nothing to read, and the current sheets stay as
            // they are.
            if (m_QSheetFileName == null)
            {
                return;
            }

            StreamReader sr = null;
            try
            {
                // The reader is opened before the sheets are cleared, so a file that cannot be
                // opened leaves the loaded sheets intact and only shows the message.
                sr = new StreamReader(m_QSheetFileName, System.Text.Encoding.GetEncoding("SHIFT_JIS"));

                // resetting
                ClearAllQSheet();

                // ClearAllQSheet closes and removes all nine sheets, and CreateQSheet then adds
                // nine empty ones. The file therefore replaces the sheets rather than merging into
                // them.
                CreateQSheet();    // リストの再作成

                string sline;
                int line = 0;
                while (!sr.EndOfStream)
                {
                    sline = sr.ReadLine();
                    // Blank lines and lines starting with '#' are skipped and not counted, so the
                    // first remaining line is taken as the folder.
                    if (sline.Length > 0 && sline[0] != '#')
                    {
                        ++line;
                        if (line == 1)
                        {
                            m_WaveFileFolder = sline;
                            char[] wsep = { '\\', ',' };
                            // SaveQSheet writes the folder followed by a comma, so trailing commas
                            // and backslashes are trimmed: "D:\snd\," becomes "D:\snd".
                            m_WaveFileFolder = m_WaveFileFolder.TrimEnd(wsep);
                        }
                        else
                        {
                            // These are the defaults for fields missing at the end of a line. seq
                            // starts true, so a line that stops before field 9 is in sequence.
                            double q_no = 0;
                            int field = 0;
                            int ch = 1;
                            string title = null;
                            string fname = null;
                            double gauge = 0;
                            string description = null;
                            UInt32 group = 0;
                            double fintime = 0;
                            double fouttime = 0;
                            bool seq = true;
                            bool is_output = false;
                            UInt32 autorun = 0;

                            UInt32 dtime = 0;
                            double pan = 0;

                            int camma;

                            // Each pass takes one field off the front of sline and stores it by
                            // its position, 0 to 13, in the order SaveQSheet writes them.
                            while (true)
                            {
                                sline = sline.Trim();
                                if (sline.Length == 0)
                                {
                                    break;
                                }

                                string str;
                                int k;
                                // A quoted field ends at a quote followed by a comma, so a quoted
                                // last field with no comma after it is not treated as quoted.
                                if (sline[0] == '\"')
                                {
                                    // 名称にコンマ'"'が含まれていたら
                                    // The closing quote follows an even run of doubled quotes.
                                    k = 0;
                                    // k - 1 minus the trimmed length counts the quotes just before
                                    // the candidate. In "x"",y",z the candidate at index 3 has one
                                    // quote before it, which is odd, so the search moves on to
                                    // index 6. That candidate has none, so the field is x"",y.
                                    do
                                    {
                                        k = sline.IndexOf("\",", k + 1);
                                    } while (k > 0 && (k - 1 - sline.Substring(1, k - 1).TrimEnd('"').Length) % 2 == 1);

                                    camma = k;
                                    if (camma >= 0)
                                    {
                                        // The opening quote is dropped, and sline continues after
                                        // the quote-comma pair.
                                        str = sline.Substring(0, camma);
                                        str = str.Substring(1);
                                        sline = sline.Substring(camma + 2);
                                    }
                                    else
                                    {
                                        // No closing quote-comma was found, so the field is split
                                        // at the next comma and keeps its quotes.
                                        camma = sline.IndexOf(',');
                                        if (camma >= 0)
                                        {
                                            str = sline.Substring(0, camma);
                                            sline = sline.Substring(camma + 1);
                                        }
                                        else
                                        {
                                            str = sline;
                                        }
                                    }
                                }
                                else
                                {
                                    camma = sline.IndexOf(',');
                                    if (camma >= 0)
                                    {
                                        str = sline.Substring(0, camma);
                                        sline = sline.Substring(camma + 1);
                                    }
                                    else
                                    {
                                        str = sline;
                                    }
                                }

                                // Each pair of quotes loses one quote, repeating until no pair is
                                // left, so x"",y becomes x",y.
                                while ((k = str.IndexOf("\"\"")) >= 0)
                                {
                                    str = str.Substring(0, k) + str.Substring(k + 1);
                                }

                                // An empty field sets its position's default. For field 9 that
                                // default is false, unlike a missing field 9.
                                if (str == null || str.Length == 0)
                                {
                                    switch (field)
                                    {
                                        case 0:
                                            q_no = 0;
                                            break;
                                        case 1:
                                            ch = 1;
                                            break;
                                        case 2:
                                            title = "";
                                            break;
                                        case 3:
                                            fname = "";
                                            break;
                                        case 4:
                                            gauge = 0;
                                            break;
                                        case 5:
                                            fintime = 0;
                                            break;
                                        case 6:
                                            fouttime = 0;
                                            break;
                                        case 7:
                                            description = "";
                                            break;
                                        case 8:
                                            group = 0;
                                            break;
                                        case 9:
                                            seq = false;
                                            break;
                                        case 10:
                                            autorun = 0;
                                            break;
                                        case 11:
                                            dtime = 0;
                                            break;
                                        case 12:
                                            is_output = false;
                                            break;
                                        case 13:
                                            pan = 0;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else
                                {
                                    switch (field)
                                    {
                                        case 0:
                                            // A parse failure throws, and the catch below ends the
                                            // whole read.
                                            q_no = double.Parse(str);
                                            break;
                                        case 1:
                                            // "BGM" maps to channel 6, and a negative number n
                                            // maps to 6 - n, so -1 is 7 and -2 is 8. Positive
                                            // numbers are used as written, which is how SaveQSheet
                                            // writes 7 and 8.
                                            if (str == "BGM")
                                            {
                                                ch = 6;
                                            }
                                            else
                                            {
                                                ch = int.Parse(str);
                                                if (ch < 0)
                                                {
                                                    ch = 6 - ch;
                                                }
                                            }
                                            break;
                                        case 2:
                                            title = str;
                                            break;
                                        case 3:
                                            fname = str;
                                            break;
                                        case 4:
                                            gauge = double.Parse(str);
                                            break;
                                        case 5:
                                            fintime = double.Parse(str);
                                            break;
                                        case 6:
                                            fouttime = double.Parse(str);
                                            break;
                                        case 7:
                                            description = str;
                                            break;
                                        case 8:
                                            group = (UInt32)int.Parse(str);
                                            break;
                                        case 9:
                                            // Only the value 1 turns seq on, and any other number
                                            // turns it off. Field 12 follows the same rule.
                                            seq = false;
                                            if (int.Parse(str) == 1)
                                            {
                                                seq = true;
                                            }
                                            break;
                                        case 10:
                                            autorun = (UInt32)int.Parse(str);
                                            break;
                                        case 11:
                                            dtime = (UInt32)int.Parse(str);
                                            break;
                                        case 12:
                                            is_output = false;
                                            if (int.Parse(str) == 1)
                                            {
                                                is_output = true;
                                            }
                                            break;
                                        case 13:
                                            pan = double.Parse(str);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                ++field;

                                // Parsing stops after field 13, when the last field had no comma
                                // after it, or when ch is not positive.
                                if (camma < 0 || ch <= 0 || field >= 14)
                                {       // フィールドが1つ足りないときの処理
                                    break;
                                }
                            }

                            // A record is created even if the line had fewer than 14 fields, with
                            // the defaults above for the rest. autorun is passed as the atime
                            // argument.
                            CreateRecord(ch, q_no, gauge, pan, title, fname, description, fintime, fouttime, autorun, group, is_output, seq, dtime, soundDevice);
                        }
                    }
                }

                // Only channels 1 to 8 are sorted, so records read into channel 0 stay in file
                // order.
                for (int ch = 1; ch <= 8; ch++)
                {
                    m_QSheet[ch].Sorting();
                }

            }
            catch (Exception ex)
            {
                // Any exception ends the read. Lines already read stay in the freshly cleared
                // sheets, and the sorting pass above is skipped.
                parent.DispMessage("Ｑシートの読み込みに失敗しました");
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }
        //
        // QシートをCSVに保存
        //
        public void SaveQSheet()
        {
            // With no file name set, nothing is written.
            if (m_QSheetFileName == null)
            {
                return;
            }

            StreamWriter sw = null;

            try
            {
                // Passing false means overwrite, so the old file is replaced as soon as the writer
                // opens.
                sw = new StreamWriter(m_QSheetFileName, false, System.Text.Encoding.GetEncoding("SHIFT_JIS"));
                // The folder line gets a trailing comma, which ReadQSheet trims again. Lines end
                // with a bare "\n", which ReadLine also accepts.
                sw.Write(m_WaveFileFolder + ",\n");
                // All nine channels are written with the channel index as the channel field, so
                // BGM is written as 6, not "BGM".
                for (int ch = 0; ch <= 8; ch++)
                {
                    for (int qno = 0; qno < m_QSheet[ch].GetRecordSize(); qno++)
                    {
                        string str;
                        string title = m_QSheet[ch].GetTitle(qno);
                        LiteralSet(ref title);

                        string path = m_QSheet[ch].GetWaveFilePath(qno);
                        // Control commands are saved by their file name instead of a full path.
                        if (m_QSheet[ch].IsCtrlCommand(qno))
                        {
                            path = m_QSheet[ch].GetWaveFileName(qno);
                        }


                        LiteralSet(ref path);
                        string description = m_QSheet[ch].GetDescription(qno);
                        LiteralSet(ref description);
                        // The fader level is written with two decimals, so 8 becomes 8.00. The
                        // other numbers use plain ToString.
                        string faderlevel = m_QSheet[ch].GetFaderLevel(qno).ToString("F2");
                        string ch_no = ch.ToString();
                        string q_no = m_QSheet[ch].GetQNo(qno).ToString();
                        string fintime = m_QSheet[ch].GetFInTime(qno).ToString();
                        string fouttime = m_QSheet[ch].GetFOutTime(qno).ToString();
                        string group = m_QSheet[ch].GetSelGroup(qno).ToString();
                        string is_output = "0";
                        // The output flag is taken from IsSetSelGroup. It and seq are written as 1
                        // or 0, and ReadQSheet reads only 1 as true.
                        if (m_QSheet[ch].IsSetSelGroup(qno)) is_output = "1";

                        string seq = "0";
                        if (m_QSheet[ch].GetSeqIn(qno))
                            seq = "1";

                        string autorun = m_QSheet[ch].GetAutoRunTime(qno).ToString();
                        string dtime = m_QSheet[ch].GetDelayTime(qno).ToString();
                        string pan = m_QSheet[ch].GetPanLevel(qno).ToString();
                        // The field order matches positions 0 to 13 in ReadQSheet. The comma after
                        // pan means every field, including a quoted last one, has a comma after
                        // it.
                        string buf = q_no + "," + ch_no + ","
                            + title + "," + path + "," + faderlevel + "," + fintime + "," + fouttime + ","
                            + description + "," + group + "," + seq + "," + autorun + "," + dtime + "," + is_output + "," + pan + ",";

                        sw.Write(buf + "\n");
                    }
                }
            }
            catch (Exception ex)
            {
                // Once the writer has opened, the old file is already truncated, and the finally
                // block flushes what was buffered, so a partial file remains.
                parent.DispMessage("Ｑシートの保存に失敗しました");
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }
        //
        // 引用符 " を二重にし、引用符かコンマが含まれていたら前後を " で囲む
        //
        private void LiteralSet(ref string description)
        {

            // Each quote is doubled: the new quote goes in front of the one found, and the search
            // resumes after the pair. a"b becomes a""b and is then wrapped as "a""b", while x,y
            // becomes "x,y".
            int p = -1;
            while ((p = description.IndexOf('"', p + 1)) >= 0)
            {
                description = description.Substring(0, p) + "\"" + description.Substring(p);
                ++p;
            }
            if ((description.IndexOf(',') >= 0) || (description.IndexOf('"') >= 0))
            {
                description = "\"" + description + "\"";
            }
        }
        //
        // 全Qシートの表示を抹消
        //
        public void ClearAllQSheet()
        {
            for (int ch = 0; ch <= 8; ch++)
            {
                // Each sheet is closed before the list is emptied. Indexing by channel fails until
                // CreateQSheet runs again.
                m_QSheet[ch].CloseQSheet();
            }
            // Qシート(List)の削除
            m_QSheet.Clear();
        }
        //
        // ソーティング
        //
        public void SortQSheet()
        {
            // Channel 0 is left unsorted here, as in ReadQSheet.
            for (int ch = 1; ch <= 8; ch++)
            {
                m_QSheet[ch].Sorting();
            }
        }
        //
        // 指定チャンネル最大Ｑ番号取得
        //
        public double GetMaxChQNo(int ch)
        {
            // The maximum starts at 0, so an empty channel, or one with only non-positive Q
            // numbers, returns 0.
            double maxno = 0;
            for (int qno = 0; qno < GetQSize(ch); qno++)
            {
                double q = GetQRecord(ch, qno).m_QNo;
                if (maxno < q) maxno = q;
            }

            return maxno;
        }
        //
        //  Ｑ番号をリセット
        //
        public void ResetQNo(int ch, bool reset)
        {
            // reset forces position 0. Otherwise only an index beyond the record count is pulled
            // back to 0, so the past-the-end index equal to the count is kept.
            if (GetQSize(ch) > 0)
            {
                if (reset)
                {
                    m_QNo[ch] = 0;
                }
                else
                {
                    if (m_QNo[ch] > GetQSize(ch))
                    {
                        m_QNo[ch] = 0;
                    }
                }
            }
            else
            {
                m_QNo[ch] = 0;
            }
        }
        //
        // 現行表示中のＱ番号
        //
        public double GetQNo(int ch)
        {
            int qno = m_QNo[ch];
            return GetQNo(ch, qno);
        }
        public double GetQNo(int ch, int qno)
        {
            // Out-of-range positions, including past the end, give 0, which the navigation methods
            // below treat as no Q.
            if (qno < 0 || qno >= GetQSize(ch))
            {
                return 0;
            }
            double no = m_QSheet[ch].GetQNo(qno);
            return no;
        }
        //
        // 現行チャンネルの最後のＱ番号
        //
        public double GetLastQNo(int ch)
        {
            // Returns the Q number at the last list position, or 0 when the channel is empty.
            int n = GetQSize(ch);
            if (n == 0) return 0;
            int qno = n - 1;

            double no = m_QSheet[ch].GetQNo(qno);
            return no;
        }
        //
        //  x 指定チャンネルのタイトルを返す　X
        //
        public string GetTitle(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].GetTitle(qno);
        }
        //
        //  x 指定チャンネルのgaugeを返す　X
        //
        public double GetInitFaderLevel(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].GetFaderLevel(qno);
        }
        //
        // パンレベルを返す
        //
        public double GetPanLevel(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].GetPanLevel(qno);
        }
        //
        //  x 指定チャンネルの説明文返す　X
        //
        public string GetDescription(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].GetDescription(qno);
        }
        //
        //  x 指定チャンネルの選択グループを返す　X
        //
        public UInt32 GetSelGroup(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].GetSelGroup(qno);
        }
        //
        //  x 指定チャンネルの選択グループを返す　X
        //
        public bool IsSetSelGroup(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].IsSetSelGroup(qno);
        }
        //
        // Seqインの返す
        //
        public bool GetSeqIn(int ch)
        {
            int qno = m_QNo[ch];
            return GetSeqIn(ch, qno);
        }
        public bool GetSeqIn(int ch, int qno)
        {
            // Out-of-range positions, including past the end, count as not in sequence.
            // FindNextIndex and the Q navigation rely on this.
            if (qno < 0 || qno >= GetQSize(ch))
            {
                return false;
            }
            return m_QSheet[ch].GetSeqIn(qno);
        }
        //
        // Seqのセット
        //
        public void SetSeqIn(int ch, int qno, bool seq)
        {
            m_QSheet[ch].SetSeqIn(qno, seq);
        }
        //
        // ディレイタイムの取得
        //
        public UInt32 GetDelayTime(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].GetDelayTime(qno);
        }
        //
        // ディレイタイムの設定
        //
        public void SetDelayTime(int ch, int qno, UInt32 dtime)
        {
            m_QSheet[ch].SetDelayTime(qno, dtime);
        }
        //
        //  現在のフェードインタイム　X
        //
        public double GetFInTime(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].GetFInTime(qno);
        }
        //
        // 現在のフェードアウトタイム　X
        //
        public double GetFOutTime(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].GetFOutTime(qno);
        }
        //
        // 現在のオートランタイム　X
        //
        public UInt32 GetAutoRunTime(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].GetAutoRunTime(qno);
        }
        //
        //  現在のＱがＳＴＯＰＱかどうか調べる　X
        //
        public bool IsStopQ(int ch)
        {
            // Control Qs are recognised by their file name matching a Const key, so these checks
            // read the current record's name.
            if (GetWaveFileName(ch) == Const.KEY_STOP)
            {
                return true;
            }
            return false;
        }
        //
        // 現在のＱがＦＯＵＴＱかどうか調べる
        //
        public bool IsFoutQ(int ch)
        {
            if (GetWaveFileName(ch) == Const.KEY_FOUT)
            {
                return true;
            }
            return false;
        }
        //
        // 現在のＱがＦＵＰＱかどうか調べる
        //
        public bool IsFupQ(int ch)
        {
            if (GetWaveFileName(ch) == Const.KEY_FUP)
            {
                return true;
            }
            return false;
        }
        //
        // 現在のＱがＦＤＯＷＮＱかどうか調べる
        //
        public bool IsFdownQ(int ch)
        {
            if (GetWaveFileName(ch) == Const.KEY_FDOWN)
            {
                return true;
            }
            return false;
        }
        //
        // 現在のＱがＵＰＱかどうか調べる
        //
        public bool IsUpQ(int ch)
        {
            if (GetWaveFileName(ch) == Const.KEY_UP)
            {
                return true;
            }
            return false;
        }
        //
        // 現在のＱがＤＯＷＮＱかどうか調べる
        //
        public bool IsDownQ(int ch)
        {
            if (GetWaveFileName(ch) == Const.KEY_DOWN)
            {
                return true;
            }
            return false;
        }
        //
        // 現在のＱがＰＡＵＳＥＱかどうか調べる
        //
        public bool IsPauseQ(int ch)
        {
            if (GetWaveFileName(ch) == Const.KEY_PAUSE)
            {
                return true;
            }
            return false;
        }
        //
        // 現在のＱがＣＯＮＴＱかどうか調べる
        //
        public bool IsContQ(int ch)
        {
            if (GetWaveFileName(ch) == Const.KEY_CONT)
            {
                return true;
            }
            return false;
        }
        //
        // QNoが制御コマンドか確認
        //
        public bool IsCtrlCommand(int ch)
        {
            int qno = m_QNo[ch];
            return m_QSheet[ch].IsCtrlCommand(qno);
        }
        //
        //  BGMファイルの開く
        //
        public BGMList OpenBGMFile(int ch, string fname)
        {
            // A null result, from a null name or a read error, replaces any list the channel
            // already held.
            BGMList list = ReadBGMFile(fname);
            m_BGMList[ch] = list;

            return list;
        }
        //
        //  BGMリストファイルの読込
        //
        public BGMList ReadBGMFile(string fname)
        {
            // A null name returns null without touching any file.
            if (fname == null)
            {
                return null;
            }

            StreamReader sr = null;
            BGMList bgmlist = new BGMList();

            try
            {
                sr = new StreamReader(fname, System.Text.Encoding.GetEncoding("SHIFT_JIS"));

                string str;
                while (!sr.EndOfStream)
                {
                    str = sr.ReadLine();
                    // The first non-blank, non-comment line is the folder. The loop stops there,
                    // and the next loop reads the entries.
                    if (str.Length > 0 && str[0] != '#')
                    {
                        char[] separator = { '\n', '\r' };
                        str = str.TrimEnd(separator);
                        bgmlist.m_Folder = str;
                        break;
                    }
                }

                while (!sr.EndOfStream)
                {
                    str = sr.ReadLine();
                    if (str.Length > 0 && str[0] != '#')
                    {
                        // Each entry is name,flag, and lines with no comma are skipped. A flag
                        // that does not parse counts as 0, meaning not alive, and any non-zero
                        // number means alive.
                        string[] array = str.Split(',');
                        if (array.Length >= 2)
                        {
                            string fn = array[0];
                            int alive = 0;
                            int.TryParse(array[1], out alive);
                            bool is_alive = Convert.ToBoolean(alive);
                            bgmlist.AddFile(fn, is_alive);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On any error the whole list is dropped and null is returned. The finally block
                // still runs after this return.
                if (sr != null)
                {
                    sr.Close();
                }
                return null;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }

            return bgmlist;
        }
        //
        // BGMリストファイルの保存
        //
        public void SaveBGMFile(string fname, BGMList list)
        {
            if (fname == null)
            {
                return;
            }

            StreamWriter sw = null;

            try
            {
                // There is no catch here, so an open or write error reaches the caller, with the
                // writer closed by finally.
                sw = new StreamWriter(fname, false, System.Text.Encoding.GetEncoding("SHIFT_JIS"));
                // Writes the layout ReadBGMFile reads: a folder line, then a name with 1 or 0 per
                // entry.
                sw.WriteLine(list.m_Folder);
                for (int ix = 0; ix < list.GetSize(); ix++)
                {
                    int isalive = 0;
                    if (list.IsAlive(ix))
                    {
                        isalive = 1;
                    }
                    sw.WriteLine(list.GetFileName(ix) + "," + isalive.ToString());
                }
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }
        //
        // BGMListを返す
        //
        public BGMList GetBGMList(int ch)
        {
            return m_BGMList[ch];
        }
        //
        // 現在のBGMファイルの呈示
        //
        public string GetCurrentBGMFile(int ch)
        {
            // Returns null when the channel has no list or an empty one.
            if (m_BGMList[ch] == null)
            {
                return null;
            }
            if (m_BGMList[ch].GetSize() == 0)
            {
                return null;
            }
            int p = m_BGMList[ch].m_CurrentIndex;
            return m_BGMList[ch].GetFilePath(p);
        }
        //
        // 現在のインデックスを指定
        //
        public void SetBGMListIndex(int ch, int index)
        {
            if (m_BGMList[ch] == null)
            {
                return;
            }
            if (m_BGMList[ch].GetSize() == 0)
            {
                return;
            }
            // Negative indexes are ignored. An index that is set but not alive moves on to the
            // next alive entry.
            if (index < 0)
            {
                return;
            }

            m_BGMList[ch].m_CurrentIndex = index;
            if (!m_BGMList[ch].IsAlive(index))
            {
                SetNextBGMListIndex(ch);
            }
        }
        //
        // 現在のインデックスを次のAliveに進める
        //
        public int SetNextBGMListIndex(int ch)
        {
            if (m_BGMList[ch] == null)
            {
                return -1;
            }
            if (m_BGMList[ch].GetSize() == 0)
            {
                return -1;
            }
            // p remembers the start so that the search stops after one full turn.
            int p = m_BGMList[ch].m_CurrentIndex;
            while (true)
            {
                // The index moves forward, wrapping from the end to 0, until it reaches an alive
                // entry. With size 3, current 2 and only entry 0 alive, it goes 2, 3, wraps to 0
                // and returns 0. If nothing is alive it returns p, and if only p is alive it also
                // returns p, since the alive test comes first.
                m_BGMList[ch].m_CurrentIndex++;
                if (m_BGMList[ch].m_CurrentIndex == m_BGMList[ch].GetSize())
                {
                    m_BGMList[ch].m_CurrentIndex = 0;
                }
                if (m_BGMList[ch].IsAlive(m_BGMList[ch].m_CurrentIndex))
                {
                    break;
                }
                else if (p == m_BGMList[ch].m_CurrentIndex)
                {
                    return p;
                }
            }
            return m_BGMList[ch].m_CurrentIndex;
        }
        //
        // 現在のインデックスを返す
        //
        public int GetCurrentBGMIndex(int ch)
        {
            if (m_BGMList[ch] == null)
            {
                return -1;
            }
            return m_BGMList[ch].m_CurrentIndex;
        }
        //
        // 現在のBGMListに追加
        //
        public BGMList AddBGMFile(int ch, string fname)
        {
            // nullならメインウィンドウ指定に限り新規作成
            if (m_BGMList[ch] == null)
            {
                // Only channel 0 gets a new list here. Other channels need one from OpenBGMFile
                // first; otherwise null is returned and nothing is added.
                if (ch == 0)
                {
                    m_BGMList[ch] = new BGMList();
                }
                else
                {
                    return null;
                }
            }
            // New entries are always added as alive.
            m_BGMList[ch].AddFile(fname, true);

            return m_BGMList[ch];
        }
        //
        // 現在のBGMListから削除
        //
        public BGMList RemoveBGMFile(int ch, int index)
        {
            if (m_BGMList[ch] == null)
            {
                return null;
            }
            // Like the add and reorder calls, this returns the changed list so the caller can show
            // it, or null when the channel has no list.
            m_BGMList[ch].RemoveFile(index);

            return m_BGMList[ch];
        }
        //
        // 現在のBGMListを全て削除
        //
        public BGMList RemoveAllBGMFile(int ch)
        {
            if (m_BGMList[ch] == null)
            {
                return null;
            }
            m_BGMList[ch].RemoveAll();

            return m_BGMList[ch];
        }
        //
        // 現在のBGMListの順序を上げる
        //
        public BGMList UpBGMFileIndex(int ch, int index)
        {
            if (m_BGMList[ch] == null)
            {
                return null;
            }
            m_BGMList[ch].DecIndex(index);

            return m_BGMList[ch];
        }
        //
        // 現在のBGMListの順序を下げる
        //
        public BGMList DownBGMFileIndex(int ch, int index)
        {
            if (m_BGMList[ch] == null)
            {
                return null;
            }
            m_BGMList[ch].IncIndex(index);

            return m_BGMList[ch];
        }
        //
        // BGM演奏の一時ファイルを削除
        //
        public void DeleteBGMTmpFile(int ch)
        {
            if (m_BGMList[ch] == null)
            {
                return;
            }

            // The temporary play file of the current BGM is deleted once and the field cleared, so
            // a second call does nothing.
            string tmpfile = m_BGMList[ch].m_TmpPlayingBGMCompFile;
            if (tmpfile != null)
            {
                File.Delete(tmpfile);
                m_BGMList[ch].m_TmpPlayingBGMCompFile = null;
            }
        }
        //
        // BGMファイルのフォルダ名の登録
        //
        public void SetBGMFolder(int ch, string folder)
        {
            // There is no null check, so the channel's list must already exist.
            m_BGMList[ch].m_Folder = folder;
        }
        //
        // q 次のQ番号に進める
        //
        public void FindNextIndex(int ch)
        {
            // Moves to the next position and wraps to 0 only after the past-the-end index. With 3
            // records it goes from 2 to 3 and stays there, then from 3 to 0. Position 0 is taken
            // even if that record is not in sequence.
            m_QNo[ch]++;
            if (m_QNo[ch] > GetQSize(ch))
            {       // リストの最後だったら最初に戻す
                m_QNo[ch] = 0;
            }
            else
            {
                // Records not in sequence are skipped. If the scan runs past the end, the index
                // returns to cno, the position just after the start. With 3 records, start 0, and
                // records 1 and 2 not in sequence, the scan passes 1, 2, 3 and 4, so the result is
                // 1.
                int cno = m_QNo[ch];
                while (!GetSeqIn(ch))
                { // シーケンスＩｎでないときは次のＱｎｏ
                    m_QNo[ch]++;
                    if (m_QNo[ch] > GetQSize(ch))
                    {
                        m_QNo[ch] = cno; // 最後まで調べてもシーケンスＩｎなしのときは元の番号に戻す
                        break;
                    }
                }
            }
        }
        //
        // 指定したQ番号以上の最初のQ番号に移動
        //
        public double SetQ(double set_q)
        {
            int ch;
            int[] set_no = new int[9];

            // For each channel 1 to 8, set_no is the first in-sequence record whose Q number is at
            // least set_q, or the record count, meaning past the end, if none qualifies.
            for (ch = 1; ch <= 8; ch++)
            { // 全チャンネルの番号ずらし
                set_no[ch] = 0;
                int c = GetQSize(ch);
                set_no[ch] = c;
                for (int n = 0; n < c; n++)
                {

                    if (GetQNo(ch, n) >= set_q && GetSeqIn(ch, n))
                    {
                        set_no[ch] = n;
                        break;
                    }
                }
            }
            double dts = 0;

            // dts starts as the Q number of the first channel with a positive Q at its new
            // position. The next loop lowers it to the smallest such Q.
            ch = 1;
            while (ch <= 8)
            {
                if (set_no[ch] >= 0 && GetSeqIn(ch, set_no[ch]))
                {
                    dts = GetQNo(ch, set_no[ch]);
                    if (dts > 0) break;
                }
                ++ch;
            }

            ch = 1;
            while (ch <= 8)
            { // 全チャンネルの番号ずらし
                // Each channel moves to its own position, so channels can wait at different Qs.
                // With set_q 5, channel 1 at Qs 1, 3, 6 and channel 2 at Qs 2, 5.5, channel 1 goes
                // to 6, channel 2 goes to 5.5, and 5.5 is returned. The result is 0 when no
                // channel has a positive Q ahead.
                m_QNo[ch] = set_no[ch];
                if (GetSeqIn(ch, set_no[ch]))
                {
                    double ts = GetQNo(ch, set_no[ch]);
                    if (ts > 0)
                    {
                        if (dts > ts) dts = ts;
                    }
                }
                ++ch;
            }
            return dts;
        }
        //
        // 指定したq番号より小さい(前)q番号に移動
        //
        public double SetBackQ(double current_q)
        {
            int ch;
            int[] set_no = new int[9];

            // set_no is the last in-sequence record with a Q number below current_q, or -1 if
            // there is none.
            for (ch = 1; ch <= 8; ch++)
            { // 全チャンネルの番号ずらし
                set_no[ch] = -1;
                int c = GetQSize(ch);
                for (int n = 0; n < c; n++)
                {
                    if (GetQNo(ch, n) < current_q && GetSeqIn(ch, n))
                    {
                        set_no[ch] = n;
                    }
                }
            }
            double dts = 0;

            // dts becomes the largest of those Qs, the nearest one before current_q across all
            // channels. It stays 0 when no channel has an earlier Q.
            ch = 1;
            while (ch <= 8)
            {
                if (set_no[ch] >= 0 && GetSeqIn(ch, set_no[ch]))
                {
                    double ts = GetQNo(ch, set_no[ch]);
                    if (dts < ts) dts = ts;
                }
                ++ch;
            }


            // 最後は最後のQ番号
            ch = 1;
            // Each channel then goes to its first in-sequence record at or above dts, or past the
            // end. With current_q 5, channel 1 at Qs 1, 3, 6 and channel 2 at Qs 2, 4.5, dts is
            // 4.5, so channel 1 moves to 6 and channel 2 to 4.5.
            while (ch <= 8)
            {
                int mx = GetQSize(ch);
                m_QNo[ch] = mx;
                for (int c = 0; c < mx; c++)
                {
                    if (GetQNo(ch, c) >= dts && GetSeqIn(ch, c))
                    {
                        m_QNo[ch] = c;
                        break;
                    }
                }
                ++ch;
            }
            return dts;
        }
        //
        // 指定したq番号より大きい(次の)q番号に移動
        //
        public double SetNextQ(double current_q)
        {
            int ch;
            int[] set_no = new int[9];
            // Works like SetQ but with a strict greater-than, so a record exactly at current_q is
            // passed over. With channel 1 at Qs 1, 3, 6 and channel 2 at Qs 2, 5.5, current_q 5.5
            // moves channel 1 to 6 and channel 2 past its end, and returns 6.
            for (ch = 1; ch <= 8; ch++)
            { // 全チャンネルの番号ずらし
                set_no[ch] = 0;
                int c = GetQSize(ch);
                set_no[ch] = c;
                for (int n = 0; n < c; n++)
                {
                    if (GetQNo(ch, n) > current_q && GetSeqIn(ch, n))
                    {
                        set_no[ch] = n;
                        break;
                    }
                }
            }
            double dts = 0;
            ch = 1;
            while (ch <= 8)
            {
                if (set_no[ch] >= 0 && GetSeqIn(ch, set_no[ch]))
                {
                    dts = GetQNo(ch, set_no[ch]);
                    if (dts > 0) break;
                }
                ++ch;
            }

            for (ch = 1; ch <= 8; ch++)
            { // 全チャンネルの番号ずらし
                m_QNo[ch] = set_no[ch];
                if (GetSeqIn(ch, set_no[ch]))
                {
                    double ts = GetQNo(ch, set_no[ch]);
                    if (ts > 0)
                    {
                        if (dts > ts) dts = ts;
                    }
                }
            }
            return dts;
        }
    }
}
