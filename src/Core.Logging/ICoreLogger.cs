/*
 * Lets code log an error message with its exception, nothing else.
 */
namespace Core.Logging;

public interface ICoreLogger
{
    void Error(string message, Exception exception);
}
