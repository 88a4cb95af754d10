// Plays the WAV given on the command line on channel 1 until it has finished, printing its data
// size and the volume set, and prints every command that CMidiCtrl receives from MIDI device 0.
using System;
using System.Threading;
using SoundCLR;

if (args.Length != 1)
{
    Console.WriteLine("usage: example FILE.wav");
    return 1;
}

using var audio = new AudioCLI();
using var midi = new CMidiCtrl();
if (!audio.Open(1, args[0]))
{
    Console.WriteLine("cannot open " + args[0] + ": " + audio.GetErrorMessage());
    return 1;
}
Console.WriteLine("data size: " + audio.GetWaveDataSize(1) + " bytes");
const float volume = 0.8f;
audio.Volume(1, 0, volume, 0);
Console.WriteLine("volume: " + volume);

midi.Start(0);
audio.Start(1);
do
{
    Thread.Sleep(10);
    uint command = 0, vol = 0;
    int ch = 0, onoff = 0;
    while (midi.GetMessage(0, ref command, ref ch, ref onoff, ref vol))
    {
        Console.WriteLine("MIDI command " + command + " channel " + ch + " on/off " + onoff + " value " + vol);
    }
} while (!audio.IsWaveFinished(1));
audio.Stop(1);
audio.Close(1);
Console.WriteLine("finished");
return 0;
