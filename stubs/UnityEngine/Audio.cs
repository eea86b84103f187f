// Stand-in for the Unity engine (UnityEngine) and the phone's microphone, which can't be had here:
// a microphone device is a .wav file in Microphone.folder, heard as if it were played into the
// microphone from Microphone.Start on; the AudioSource plays a clip back in step with Time.time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;
using NAudio.Wave;

namespace UnityEngine
{
	public static class AudioSettings
	{
		public static int outputSampleRate
		{
			get { return 44100; }
		}
	}

	public enum FFTWindow { BlackmanHarris }

	public class AudioClip : Object
	{
		public int samples;
		public int frequency;
		internal float[] sound;
		internal float start;
		internal float end = float.MaxValue;

		// Sample i arrives at start + i / frequency, until the recording ends; the rest is silence.
		internal float Sample(int i)
		{
			bool arrived = i <= (Math.Min(Time.time, end) - start) * frequency;
			return i >= 0 && i < samples && i < sound.Length && arrived ? sound[i] : 0;
		}
	}

	public static class Microphone
	{
		// The folder that holds one .wav file per device; the host and the tests set it.
		public static string folder = "";
		static readonly Dictionary<string, AudioClip> recordings = new Dictionary<string, AudioClip>();

		public static string[] devices
		{
			get
			{
				return Directory.GetFiles(folder, "*.wav").Select(Path.GetFileNameWithoutExtension)
					.OrderBy(name => name, StringComparer.Ordinal).ToArray();
			}
		}

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			List<float> sound = new List<float>();
			using (WaveFileReader reader = new WaveFileReader(Path.Combine(folder, deviceName + ".wav")))
			{
				ISampleProvider provider = reader.ToSampleProvider();
				float[] frame = new float[provider.WaveFormat.Channels];
				while (provider.Read(frame) == frame.Length)
					sound.Add(frame[0]);
			}
			AudioClip clip = new AudioClip { samples = lengthSec * frequency, frequency = frequency, sound = sound.ToArray(), start = Time.time };
			recordings[deviceName] = clip;
			return clip;
		}

		public static void End(string deviceName)
		{
			AudioClip clip;
			if (recordings.TryGetValue(deviceName, out clip))
			{
				clip.end = Time.time;
				recordings.Remove(deviceName);
			}
		}
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool ignoreListenerVolume;
		bool playing;
		float playStart;

		public void Play()
		{
			playing = true;
			playStart = Time.time;
		}

		// The clip's samples that end at the play position; zeros where there are none.
		public void GetOutputData(float[] samples, int channel)
		{
			int position = clip == null ? 0 : (int)((Time.time - playStart) * clip.frequency);
			for (int j = 0; j < samples.Length; j++)
				samples[j] = playing && clip != null ? clip.Sample(position - samples.Length + j) : 0;
		}

		// Magnitudes of the windowed FFT of the same samples, bin k standing for k * frequency / n
		// Hz, scaled so that a sine's peak reads about its amplitude.
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
		{
			int n = samples.Length;
			float[] real = new float[n];
			float[] imaginary = new float[n];
			GetOutputData(real, channel);
			double[] weights = Window.BlackmanHarris(n);
			for (int i = 0; i < n; i++)
				real[i] *= (float)weights[i];
			Fourier.Forward(real, imaginary, FourierOptions.Matlab);
			double scale = 2 / weights.Sum();
			// Bins above n / 2 mirror those below exactly, so the lower one of a pair wins.
			for (int k = 0; k < n; k++)
			{
				int bin = Math.Min(k, n - k);
				samples[k] = (float)(Math.Sqrt(real[bin] * real[bin] + imaginary[bin] * imaginary[bin]) * scale);
			}
		}
	}
}
