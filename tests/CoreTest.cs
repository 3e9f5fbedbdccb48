using System;
using System.IO;
using System.Runtime.InteropServices;

namespace evrilix.ListLabel12.Tests
{
	/// <summary>
	/// A core with an English job, as a caller joins it, and a folder of its own for project files.
	/// </summary>
	public abstract class CoreTest : IDisposable
	{
		protected readonly ListLabel m_Parent = new ListLabel();
		protected readonly LlCore m_Core;
		protected readonly string m_Dir = Path.Combine(Path.GetTempPath(), "lltest-" + Guid.NewGuid().ToString("N"));

		[DllImport("libc")] private static extern int dup(int fd);
		[DllImport("libc")] private static extern int dup2(int fd, int fd2);
		[DllImport("libc")] private static extern int close(int fd);

		protected CoreTest()
		{
			Directory.CreateDirectory(m_Dir);
			m_Core = new LlCore(m_Parent);
			m_Core.LlJobOpen((int)LlLanguage.English);
		}

		protected string Project(string name, params string[] lines)
		{
			string path = Path.Combine(m_Dir, name);
			File.WriteAllLines(path, lines);
			return path;
		}

		/// <summary>
		/// What native code writes to the standard error stream while the action runs.
		/// </summary>
		protected string NativeStandardError(Action action)
		{
			string path = Path.Combine(m_Dir, "stderr.txt");
			using(FileStream file = File.Create(path))
			{
				int saved = dup(2);
				dup2((int)file.SafeFileHandle.DangerousGetHandle(), 2);
				try { action(); }
				finally { dup2(saved, 2); close(saved); }
			}
			return File.ReadAllText(path);
		}

		public void Dispose()
		{
			m_Core.Dispose();
			Directory.Delete(m_Dir, true);
		}
	}
}
