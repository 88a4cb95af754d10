/*
 * Keeps an ordered playlist of file names, each with an alive flag at the same index of a parallel
 * list. Every add, remove and swap touches both lists together so they stay the same length. Index
 * checks make out-of-range reads return null or false and out-of-range writes do nothing. Relative
 * names are resolved against m_Folder only when a full path is asked for.
 */
using System;
using System.Collections.Generic;

namespace QMixWPF
{
    public class BGMList
    {
        public string m_Folder;
        public int m_CurrentIndex;
        public string m_TmpPlayingBGMCompFile;

        private List<string> m_WaveFile = new List<string>();
        private List<bool> m_IsAlive = new List<bool>();
        public int GetSize()
        {
            return m_WaveFile.Count;
        }
        public void AddFile(string fname, bool is_alive)
        {
            m_WaveFile.Add(fname);
            m_IsAlive.Add(is_alive);
        }
        public void RemoveFile(int n)
        {
            if (n < 0 || n >= GetSize())
            {
                return;
            }
            m_WaveFile.RemoveAt(n);
            m_IsAlive.RemoveAt(n);
            // When removal leaves the current index past the new last entry, it wraps to 0 rather
            // than moving to the new last one.
            if (m_CurrentIndex >= GetSize())
            {
                m_CurrentIndex = 0;
            }
        }

        public void RemoveAll()
        {
            m_WaveFile.Clear();
            m_IsAlive.Clear();
            m_CurrentIndex = 0;
        }

        public string? GetFilePath(int n)
        {
            if (n < 0 || n >= GetSize())
            {
                return null;
            }
            string fname = m_WaveFile[n];
            // A name with no drive colon and no leading backslash counts as relative: "a.wav" with
            // m_Folder "C:\bgm" gives "C:\bgm\a.wav", while "D:\x.wav" is returned unchanged.
            if (fname.IndexOf(':') < 0 && fname.Substring(0, 1) != "\\")
            {
                fname = m_Folder + "\\" + fname;
            }
            return fname;
        }

        public string? GetFileName(int n)
        {
            if (n < 0 || n >= GetSize())
            {
                return null;
            }
            return m_WaveFile[n];
        }

        public bool IsAlive(int n)
        {
            if (n < 0 || n >= GetSize())
            {
                return false;
            }
            return m_IsAlive[n];
        }

        public void SetAlive(int n, bool isAlive)
        {
            if (n < 0 || n >= GetSize())
            {
                return;
            }
            m_IsAlive[n] = isAlive;
        }

        /// <summary>
        /// Moves entry n one place later by swapping it with n + 1 and carrying its alive flag
        /// along; the last entry stays put, and m_CurrentIndex is not adjusted.
        /// </summary>
        public void IncIndex(int n)
        {
            if (n < GetSize() - 1)
            {
                string buf1 = m_WaveFile[n + 1];
                bool buf2 = m_IsAlive[n + 1];
                m_WaveFile[n + 1] = m_WaveFile[n];
                m_IsAlive[n + 1] = m_IsAlive[n];
                m_WaveFile[n] = buf1;
                m_IsAlive[n] = buf2;
            }
        }

        /// <summary>
        /// Mirror of IncIndex: swaps entry n with n - 1, so entry 0 cannot move earlier.
        /// </summary>
        public void DecIndex(int n)
        {
            if (n > 0)
            {
                string buf1 = m_WaveFile[n - 1];
                bool buf2 = m_IsAlive[n - 1];
                m_WaveFile[n - 1] = m_WaveFile[n];
                m_IsAlive[n - 1] = m_IsAlive[n];
                m_WaveFile[n] = buf1;
                m_IsAlive[n] = buf2;
            }
        }
    }

}
