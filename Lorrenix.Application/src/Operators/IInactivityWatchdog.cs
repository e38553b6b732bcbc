/*
 * Started with a timeout, stopped, and told of activity through RegisterActivity.
 */
namespace Lorrenix.Application.Operators;

public interface IInactivityWatchdog
{
    void Start(TimeSpan timeout);
    void Stop();
    void RegisterActivity();
}
