namespace QMixWPF
{
    /// <summary>
    /// キューリスト表示用データ構造体
    /// </summary>
	public class QSheetViewItem
	{
		/// <summary>
		/// Carries the internal cue index for lookups while QNo is the number shown to operators.
		/// </summary>
		public int qno { get; set; } = 0;       // 実際は View されない。 QSheetItem.qno
		public double QNo { get; set; }       // QSheetItem.QNo
		public string CH { get; set; }        // QSheetItem.CH
		/// <summary>
		/// Zero based channel index paired with the display label in CH.
		/// </summary>
		public int ch { get; set; } = 0;        // QSheetItem.ch
		public string title { get; set; }     // QSheetItem.title
		public double PRE { get; set; }       // QSheetItem.PRE
		public double PAN { get; set; }       // QSheetItem.PAN
		public double FIn { get; set; }       // QSheetItem.FIn
		public double FOut { get; set; }      // QSheetItem.FOut
		public string file { get; set; }      // QSheetItem.file
		public string description { get; set; } // QSheetItem.description
		public double delay { get; set; } = 0;      // QSheetItem.delay
		public string timing { get; set; }    // QSheetItem.timing
		public string output { get; set; }   // QSheetItem.output
		public string status { get; set; }    // QSheetItem.status
	}
}
