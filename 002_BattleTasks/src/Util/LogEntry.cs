/*
 * Holds one captured Unity log message, its stack trace and its severity, all fixed at
 * construction.
 */
using System;

namespace Util
{
	internal struct LogEntry
	{
		public readonly string Condition;
		public readonly string StackTrace;
		public readonly UnityEngine.LogType Type;
		
		public LogEntry(string condition, string stackTrace, UnityEngine.LogType type)
		{
			Condition = condition;
			StackTrace = stackTrace;
			Type = type;
		}
	}
}
