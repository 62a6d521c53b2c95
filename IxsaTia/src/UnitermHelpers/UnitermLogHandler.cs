/*
 * Adapts Unity's ILogHandler to a Uniterm: formatted messages and exceptions go to its LogMessage
 * with the matching log type. LogMessage pairs a type with its text. The Instance property
 * searches the scene every time it is read, throws when no Uniterm exists, and otherwise returns a
 * new handler.
 */
using System;
using UnityEngine;

namespace IxsaTia.UnitermHelpers {
  public class UnitermLogHandler : ILogHandler {
    public UnitermLogHandler Instance
    {
      get
      {
        Uniterm instance = UnityEngine.Object.FindObjectOfType<Uniterm>();
        if (instance == null) {
          throw new NullReferenceException("No Uniterm instance in scene - Cannot construct log handler");
        }
        return new UnitermLogHandler(instance);
      }
    }

    private readonly Uniterm _uniterm;

    public UnitermLogHandler(Uniterm uniterm)
    {
      _uniterm = uniterm;
    }

    public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
    {
      // The context object is ignored, and string.Format throws FormatException if the format
      // names more placeholders than args supplies.
      _uniterm.LogMessage(logType, string.Format(format, args));
    }

    public void LogException(Exception exception, UnityEngine.Object context)
    {
      _uniterm.LogMessage(LogType.Exception, exception.ToString());
    }
  }

  public class LogMessage {
    public readonly LogType type;
    public readonly string message;

    public LogMessage(LogType type, string message)
    {
      this.type = type;
      this.message = message;
    }
  }
}
