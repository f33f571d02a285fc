using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A game started from the start (example/) with its own data folder: typed commands in, printed text out.
// The engine keeps its state in statics, so each test resets it.
public abstract class Play : IDisposable
{
	static readonly TextWriter console = Console.Out;
	protected readonly StringWriter log = new StringWriter();
	protected readonly string data = Path.Combine(Path.GetTempPath(), "soccer-test-" + Guid.NewGuid().ToString("N"));

	protected Play()
	{
		Console.SetOut(log);
		// The game's randomness, seeded as the start leaves it unseeded: each test plays the same match.
		UnityEngine.Random.InitState(5);
		Restart();
	}

	// Runs typed commands; returns what they print. An exception logged by the game fails the test.
	protected string Do(params string[] lines)
	{
		string output = "";
		foreach (string line in lines)
			output += Start.Do(line);
		Assert.DoesNotContain("Exception", log.ToString());
		Assert.DoesNotContain("error:", output);
		return output;
	}

	// The game as started again on the same data folder (with that many controllers).
	protected void Restart(int controllers = 2)
	{
		Engine.Reset();
		ForgetBuildConfiguration();
		Start.Boot(data, controllers);
	}

	// A new process reads the build configuration again (GameEngine keeps it in a static).
	protected static void ForgetBuildConfiguration()
	{
		typeof(GameEngine).GetField("_buildConfiguration", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	protected static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	public void Dispose()
	{
		Engine.Reset();
		Console.SetOut(console);
		if (Directory.Exists(data))
			Directory.Delete(data, true);
	}
}
