using System;
using System.Collections.Generic;
using Wellezo.Core.ZLogger;
using Xunit;

/// <summary>
/// The log config's rules: a line enables a level and up for the logs whose name matches its
/// pattern, and sends them to the appenders it names.
/// </summary>
public class LogConfigTests : IDisposable
{
	class Captured : IAppender
	{
		public readonly List<string> Messages = new List<string>();

		public void WriteMessage(LogLevel level, string name, string message, Exception e = null)
		{
			Messages.Add(level + " " + message);
		}
	}

	class Checkout
	{
	}

	class Inventory
	{
	}

	readonly Config previous = Config.Current;

	public void Dispose()
	{
		Config.Current = previous;
	}

	[Fact]
	public void AConfigLineRoutesMatchingLogsToItsAppender()
	{
		var captured = new Captured();
		Config.RegisterAppender("p01capture", captured);
		LoadConfigResult loaded = Config.Load(new[] { "|enable|Error|.*Checkout|p01capture" });
		Assert.True(loaded.IsSuccessful);
		Config.Current = loaded.Config;

		Log<Checkout>.Error("purchase {0} failed", "gems_100");
		Log<Inventory>.Error("not routed");

		Assert.Equal(new[] { "Error purchase gems_100 failed" }, captured.Messages);
	}

	[Fact]
	public void AConfigWithABadLevelDoesNotLoad()
	{
		LoadConfigResult loaded = Config.Load(new[] { "|enable|Loud|.*|console" });

		Assert.False(loaded.IsSuccessful);
		Assert.Equal(ZLoggerLoadError.InvalidFormat, loaded.ErrorInfo.Error);
	}
}
