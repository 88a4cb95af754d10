/*
 * Plain record of a MIDI device's name, id, type and selection flag, without logic.
 */
namespace QMixWPF
{
    /// <summary>
    /// コンボボックスからmidiデバイスを選択するためのクラス
    /// </summary>
    public class MidiDeviceInfo
    {
        public string Name;
        public string Id;
        public bool IsSelected;
        public string Type;
    }
}
