using Serilog;

namespace Core.Logging;

/// <summary>Core loggers that write through Serilog's static logger, with the logging type as source context.</summary>
public sealed class SerilogCoreLoggerFactory : ICoreLoggerFactory
{
    public ICoreLogger CreateLogger<T>() => new SerilogCoreLogger(typeof(T));
}

public sealed class SerilogCoreLogger(Type source) : ICoreLogger
{
    public void Error(string message, Exception exception) => Log.ForContext(source).Error(exception, message);
}
