/*
 * Appends timestamped lines to a per-process log file when enabled and does nothing otherwise.
 * Each WriteMessage opens, appends and closes the file under a lock, so concurrent calls never
 * interleave and no failure reaches the caller.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace LicensingMigrationCheckTool
{
	public class DebugLogger
	{
		private readonly bool m_enableLogging;
		private readonly string m_logFilename;
		private readonly object m_writeLock = new object();
        
		public DebugLogger(bool enableLogging, string logLocation, string baseFilename)
		{
			m_enableLogging = enableLogging;
			if (m_enableLogging)
			{
				// The process ID in the name gives each run its own file, e.g.
				// iluMigrationTool-4120.log; the folder is not created here, so writes succeed
				// only if it already exists.
				string fileName = $"{baseFilename}-{Process.GetCurrentProcess().Id}.log";
				m_logFilename = Path.Combine(logLocation, fileName);
			}
		}

		/// <summary>
		/// write a message to the debug log
		/// </summary>
		/// <param name="debugMessage">the message to write to the log</param>
		public void WriteMessage(string debugMessage)
		{
			if (!m_enableLogging)
				return;

			lock (m_writeLock)
			{
				try
				{
					using (StreamWriter logFile = new StreamWriter(m_logFilename, true))
						logFile.WriteLine("{0} {1}", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"), debugMessage);
				}
				catch
				{
					// One retry with the same file; a second failure drops the message.
					try
					{
						using (StreamWriter backupLogFile = new StreamWriter(m_logFilename, true))
							backupLogFile.WriteLine("{0} {1}", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"), debugMessage);
					}
					catch
					{
						// No logging failure should propagate to affect functional behavior
					}
				}
			}
		}
	}
}
