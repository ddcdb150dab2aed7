using UnityEngine;
using System;
using System.IO;
using System.Text;

/// <summary>
/// Saves AudioClips as 16-bit PCM WAV files and trims their silent ends.
/// </summary>
public static class SavWav {

	/// <summary>
	/// Writes clip into Application.persistentDataPath, adding ".wav" where the name lacks it, and returns the
	/// file's full path.
	/// </summary>
	public static string Save (string filename, AudioClip clip) {
		if (!filename.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
			filename += ".wav";
		string path = Path.Combine(Application.persistentDataPath, filename);
		float[] data = new float[clip.samples * clip.channels];
		clip.GetData(data, 0);

		using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
		{
			writer.Write(Encoding.ASCII.GetBytes("RIFF"));
			writer.Write(36 + data.Length * 2);
			writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			writer.Write(16);
			writer.Write((short)1);
			writer.Write((short)clip.channels);
			writer.Write(clip.frequency);
			writer.Write(clip.frequency * clip.channels * 2);
			writer.Write((short)(clip.channels * 2));
			writer.Write((short)16);
			writer.Write(Encoding.ASCII.GetBytes("data"));
			writer.Write(data.Length * 2);
			foreach (float sample in data)
				writer.Write((short)(Math.Max(-1.0f, Math.Min(1.0f, sample)) * 32767));
		}
		return path;
	}

	/// <summary>
	/// Returns a new clip without the leading and trailing samples whose magnitude is under min.
	/// </summary>
	public static AudioClip TrimSilence (AudioClip clip, float min) {
		float[] data = new float[clip.samples * clip.channels];
		clip.GetData(data, 0);

		int start = 0;
		int end = data.Length;
		while (start < end && Math.Abs(data[start]) < min)
			start++;
		while (end > start && Math.Abs(data[end - 1]) < min)
			end--;

		float[] kept = new float[end - start];
		Array.Copy(data, start, kept, 0, kept.Length);
		AudioClip trimmed = AudioClip.Create(clip.name, kept.Length / clip.channels, clip.channels, clip.frequency, false);
		trimmed.SetData(kept, 0);
		return trimmed;
	}
}
