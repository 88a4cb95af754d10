/*
 * Declares the delegate type through which an NAudio MIDI event is passed to handlers.
 */
using System.Runtime.ConstrainedExecution;
using System.Windows;
using NAudio.Midi;
using static QMixWPF.MainWindow;

namespace QMixWPF
{
	public delegate void MidiEventHandler(NAudio.Midi.MidiEvent e);
}
