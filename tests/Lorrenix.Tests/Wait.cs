using Avalonia.Threading;

namespace Lorrenix.Tests;

/// <summary>Polls a condition every 10 ms, up to the given number of tries, then asserts it.</summary>
internal static class Wait
{
    public static async Task Until(Func<bool> condition, int tries = 2000)
    {
        for (var i = 0; i < tries && !condition(); i++) await Task.Delay(10);
        Assert.True(condition());
    }
}

/// <summary>The same for views: the UI thread's pending jobs run before each check.</summary>
internal static class UiWait
{
    public static async Task Until(Func<bool> condition)
    {
        for (var i = 0; i < 2000 && !condition(); i++)
        {
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(10);
        }
        Dispatcher.UIThread.RunJobs();
        Assert.True(condition());
    }
}
