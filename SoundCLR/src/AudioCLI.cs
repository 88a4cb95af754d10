namespace SoundCLR
{
	public partial class AudioCLI
	{
		/// <summary>SoundCLR.AudioCLI.~AudioCLI(): releases what the constructor made.</summary>
		private unsafe void OnDispose()
		{
			if (audio != null)
			{
				Module1.DeleteAudio(audio);
				audio = null;
			}
		}
	}
}
