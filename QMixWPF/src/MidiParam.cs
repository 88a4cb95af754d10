/*
 * One decoded MIDI command with its channel index and two value slots.
 */
namespace QMixWPF
{
    public class MidiParam
    {
        public uint command_mes;
        public uint onoff;
        public uint midi_ch;
        public uint vol;
    }
}
