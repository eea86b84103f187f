// Stand-in for the Playtomic analytics service, which can't be had here: each metric logged is
// written to the console instead of being sent.
using System;

public static class Playtomic
{
	public static void Initialize(int id, string guid, string apiKey)
	{
	}

	public static class Log
	{
		public static void View()
		{
			Console.WriteLine("Playtomic.Log.View()");
		}

		public static void Play()
		{
			Console.WriteLine("Playtomic.Log.Play()");
		}

		public static void CustomMetric(string name)
		{
			Console.WriteLine("Playtomic.Log.CustomMetric(" + name + ")");
		}

		public static void LevelCounterMetric(string name, string level)
		{
			Console.WriteLine("Playtomic.Log.LevelCounterMetric(" + name + ", " + level + ")");
		}

		public static void LevelAverageMetric(string name, string level, float value)
		{
			Console.WriteLine("Playtomic.Log.LevelAverageMetric(" + name + ", " + level + ", " + value + ")");
		}

		public static void ForceSend()
		{
		}
	}
}
