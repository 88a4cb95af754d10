/*
 * Pairs a channel number with a Q number as one small value.
 */
using System.Windows.Media.Animation;

namespace QMixWPF
{
    #region Q名管理

    internal struct QListItem
    {
        public int ch;
        public int qno;
    }

    #endregion
}
