/*
 * An in-game log console that implements Unity's ILogHandler. Each LogFormat or LogException call
 * is recorded as a LogData entry and then forwarded to the handler that was active when the
 * component was created. Show toggles visibility, mirrors it onto an optional blocker object and
 * invokes the close callback when hiding. Recorded entries can be flattened to plain text and
 * handed to the native email composer. Errors that reach HandleLog are also passed to
 * ConnectionManager when an instance exists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NativeToolbox;
using UnityEngine;

public class SimpleConsole : MonoBehaviour, ILogHandler
{
	public class LogData
	{
		public LogType logType;
		public string message;
		public string stackTrace;

		public bool isException;

		// local only.
		public bool isStackVisible;
	}

	private const string LogFormatString = "{0}:{1}\n{2}";
	private const string AllButtonLabel  = "All";
	private const string ClearButtonLabel  = "Clear";
	private const string CloseButtonLabel  = "Close";

	/// <summary>
	/// Captured when the component is constructed, so forwarding goes to whatever handler was
	/// installed before this component existed.
	/// </summary>
	private readonly ILogHandler _defaultLogHandler = Debug.logger.logHandler;

	public GUISkin skin;

	public Texture2D messageImage;
	public Texture2D warningImage;
	public Texture2D errorImage;

    public GameObject blocker;

	private Vector2 _scroll;

	private bool _isFilter;
	private bool _isPatternFilter;

	private LogType _filterLogTypePrimary;
	private LogType _filterLogTypeSecondary;
	private string _pattern = string.Empty;
	private readonly List<LogData> _log = new List<LogData>();
	private bool _show;

	private Action _onClose;

	private void Awake()
	{
	}

	private void OnDestroy()
	{
	}

	public void SetOnClose(Action onClose)
	{
		_onClose = onClose;
	}

    public bool IsVisible()
    {
        return _show;
    }

	/// <summary>
	/// Despite its name this toggles: a call while visible hides the console and fires the close
	/// callback, and a call while hidden shows it.
	/// </summary>
	public void Show()
	{
		_show = !_show;

        if (blocker != null)
        {
            blocker.SetActive(_show);
        }

		if (!_show && _onClose != null)
		{
			_onClose();
		}
	}

	/// <summary>
	/// Error, Assert and Exception share the error icon, and any other type, including values not
	/// listed here, falls back to the message icon.
	/// </summary>
	private Texture2D GetImageForLogType(LogType logType)
	{

		switch (logType)
		{
			case LogType.Error:
			case LogType.Assert:
			case LogType.Exception:
			{
				return errorImage;
			}

			case LogType.Warning:
			{
				return warningImage;
			}

			case LogType.Log:
			{
				return messageImage;
			}
		}

		return messageImage;
	}

	public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
	{
		// The message is formatted immediately, and the stack trace is taken from Environment at
		// this point, so it includes this handler's own frames.
		_log.Add(new LogData
		{
			logType = logType,
			message = string.Format(format, args),
			stackTrace = Environment.StackTrace,
		});

		_defaultLogHandler.LogFormat(logType, context, format, args);
	}

	public void LogException(Exception exception, UnityEngine.Object context)
	{
		// Exceptions are stored as LogType.Error with the exception's own message and stack trace,
		// not the trace of this call.
		_log.Add(new LogData
		{
			logType = LogType.Error,
			message = exception.Message,
			stackTrace = exception.StackTrace,
		});

		_defaultLogHandler.LogException(exception, context);
	}

	private void HandleLog(string condition, string stackTrace, LogType type)
	{
		_log.Add(new LogData
		{
			logType = type,
			message = condition,
			stackTrace = stackTrace
		});

		// Only Error and Exception are passed to ConnectionManager.SendError; Assert and Warning
		// entries stay local.
		if (type == LogType.Error || type == LogType.Exception)
		{
			if (ConnectionManager.Instance != null)
			{
				ConnectionManager.Instance.SendError(condition, stackTrace);
			}
		}
	}

	private const string LogEmail = "log.reports@studio.example";
	private const string MailToFormat = "mailto:{0}?subject={1}&body={2}";
	private const string SubjectFormat = "Log {0} from Player {1}";

	private static string LogToString(List<LogData> log)
	{
		var builder = new StringBuilder();

		// Each entry becomes its message line, then its stack trace, then a blank separator line.
		// Null or empty parts are skipped, but the separator is always written.
		for (int index = 0, count = log.Count; index < count; ++index)
		{
			var item = log[index];

			if (!string.IsNullOrEmpty(item.message))
			{
				builder.AppendLine(item.message);
			}

			if (!string.IsNullOrEmpty(item.stackTrace))
			{
				builder.AppendLine(item.stackTrace);
			}

			builder.AppendLine(string.Empty);
		}

		return builder.ToString();
	}

	private static void SendLog(List<LogData> log)
	{
		string body = LogToString(log);
		// The subject reads "Log <short local date> from Player <userID>".
		var subject = string.Format(SubjectFormat, DateTime.Now.ToShortDateString(), ConnectionManager.userID);

		MessagingKit.ShowEmailComposer(LogEmail, null, null, subject, body, null);
	}

	private const string Return = "\n";
	private const string CutMessageSign = "...";

	private const int MaxMessageSize = 512;
	/// <summary>
	/// This is 512 minus the three characters of CutMessageSign, so a cut message plus "..." comes
	/// to exactly 512 characters.
	/// </summary>
	private const int MaxCutSize = MaxMessageSize - 3;

	private const int DefaultGap = 15;
	private const int DefaultHeight = 64;
	private const int DefaultWidth = 64;
	private const int PatternFieldSize = 400;
}
