using System.Collections.Generic;
using eltero.core;
using Xunit;

namespace Tests
{
	public class GameDebugTests
	{
		[Fact]
		public void LogsReachTheConsole()
		{
			var console = World.Console(() =>
			{
				GameDebug.Log("log {0}", 1);
				GameDebug.LogWarning("warning {0}", 2);
				GameDebug.LogError("error {0}", 3);
				GameDebug.LogIf(true, "if {0}", 4);
				GameDebug.LogIf(false, "skipped");
				GameDebug.LogWithTrace("traced {0}", 5);
				GameDebug.LogTrace();
			});
			Assert.Contains("log 1", console);
			Assert.Contains("Warning: warning 2", console);
			Assert.Contains("Error: error 3", console);
			Assert.Contains("if 4", console);
			Assert.DoesNotContain("skipped", console);
			// The traced message is followed by a newline and "StackTrace: ", and the trace after
			// it names this test method.
			Assert.Contains("traced 5\nStackTrace: ", console);
			Assert.Contains("LogsReachTheConsole", console.Substring(console.IndexOf("StackTrace: ")));
		}

		[Fact]
		public void FormatRules()
		{
			Assert.Equal("1 and x", GameDebug.Format("{0} and {1}", 1, "x"));
			Assert.Equal("got null", GameDebug.Format("got {0}", (object)null));
			// A list is written as [1,2] and a dictionary as {"a":3}, with no spaces.
			Assert.Equal("[1,2] {\"a\":3}", GameDebug.Format("{0} {1}", new List<int> { 1, 2 }, new Dictionary<string, int> { ["a"] = 3 }));
			// With no arguments the format string comes back unchanged, placeholders included.
			Assert.Equal("{0} stays", GameDebug.Format("{0} stays"));
		}
	}
}
