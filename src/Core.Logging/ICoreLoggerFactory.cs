/*
 * Creates a logger tied to the type given as T.
 */
namespace Core.Logging;

public interface ICoreLoggerFactory
{
    ICoreLogger CreateLogger<T>();
}
