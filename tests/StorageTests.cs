/*
 * Builds storage files by printing records in preview mode through a project that holds two
 * records a page, then reads, changes, converts and prints them. The Preview helper returns the
 * project path with ".ll" appended, which is where the storage file lands because the temp path is
 * set to m_Dir. With three records the storage holds two pages, Record 1 and 2 on page 1 and
 * Record 3 on page 2.
 */
using System;
using System.IO;
using Xunit;

namespace evrilix.ListLabel12.Tests
{
	/// <summary>
	/// Storage files, made by preview prints of two records a page.
	/// </summary>
	public class StorageTests : CoreTest
	{
		private string Preview(string name, int records)
		{
			// The field is defined before the project is made and started, so the project can
			// refer to it.
			m_Core.LlDefineField("Record", "");
			m_Core.LlPreviewSetTempPath(m_Dir);
			string project = Project(name, "Record", "lines 2");
			m_Core.LlPrintStart(LlProject.List, project, LlPrintMode.Preview);
			for(int i = 1; i <= records; i++)
			{
				m_Core.LlDefineField("Record", "Record " + i);
				m_Core.LlPrintFields();
			}
			m_Core.LlPrintEnd();
			return project + ".ll";
		}

		[Fact]
		public void ReadsAStorageFile()
		{
			string file = Preview("read.lst", 3);
			int stg = m_Core.LlStgsysStorageOpen(file, m_Dir, true, false);
			// A fresh preview gives API version 1, file version 1 and one job.
			Assert.Equal(new[] { 1, 1, 1 }, new[] { m_Core.LlStgsysGetAPIVersion(stg), m_Core.LlStgsysGetFileVersion(stg), m_Core.LlStgsysGetJobCount(stg) });
			// The arguments -1 and 0 give back the storage file's own path.
			Assert.Equal(file, m_Core.LlStgsysGetFilename(stg, -1, 0));
			// The job is chosen before any page query.
			m_Core.LlStgsysSetJob(stg, 1);
			// Three records at two a page make 2 pages.
			Assert.Equal(2, m_Core.LlStgsysGetPageCount(stg));
			Assert.Equal(2, m_Core.LlStgsysGetJobOptionValue(stg, LlStgsysOption.PageCount));
			Assert.Equal(2, m_Core.LlStgsysGetPageOptionValue(stg, 2, LlStgsysOption.PageNumber));
			int metafile = m_Core.LlStgsysGetPageMetafile(stg, 1);
			m_Core.LlStgsysDestroyMetafile(metafile);
			// A metafile can be destroyed only once.
			Assert.Throws<LLException>(() => m_Core.LlStgsysDestroyMetafile(metafile));
			Assert.Equal(0, m_Core.LlStgsysGetPageMetafile16(stg, 1));
			m_Core.LlStgsysDrawPage(stg, IntPtr.Zero, IntPtr.Zero, false, new RECT { right = 800, bottom = 600 }, 1, true);
			// Page 3 is out of range, which throws and leaves last error -18.
			Assert.Throws<LL_Parameter_Exception>(() => m_Core.LlStgsysDrawPage(stg, IntPtr.Zero, IntPtr.Zero, false, new RECT(), 3, true));
			Assert.Equal(-18, m_Core.LlStgsysGetLastError(stg));
			// The storage was opened read-only, so page options can't be set.
			Assert.Throws<LLException>(() => m_Core.LlStgsysSetPageOptionString(stg, 1, LlStgsysOption.User, "read-only"));
			m_Core.LlStgsysStorageClose(stg);
			Assert.Throws<LLException>(() => m_Core.LlStgsysStorageOpen(Path.Combine(m_Dir, "unknown.ll"), m_Dir, true, false));
		}

		[Fact]
		public void ChangesConvertsAndPrintsAStorageFile()
		{
			// A unique printer name keeps spool files from clashing, and the assertions read the
			// spool file named after it.
			string printer = "lltest-" + Guid.NewGuid().ToString("N");
			string spool = Path.Combine(Path.GetTempPath(), printer + ".spool"), text = Path.Combine(m_Dir, "first.txt");
			string first = Preview("first.lst", 3), second = Preview("second.lst", 1);
			// The first storage is opened writable so it can be changed; the second is opened
			// read-only, appended to it, and then closed.
			int stg = m_Core.LlStgsysStorageOpen(first, m_Dir, false, false);
			int other = m_Core.LlStgsysStorageOpen(second, m_Dir, true, false);
			m_Core.LlStgsysAppend(stg, other);
			m_Core.LlStgsysStorageClose(other);
			Assert.Equal(2, m_Core.LlStgsysGetJobCount(stg));
			m_Core.LlStgsysSetPageOptionString(stg, 1, LlStgsysOption.User, "checked");
			Assert.Equal("checked", m_Core.LlStgsysGetPageOptionString(stg, 1, LlStgsysOption.User));
			// Deleting page 1 and the appended job leaves one job with one page.
			m_Core.LlStgsysDeletePage(stg, 1);
			m_Core.LlStgsysDeleteJob(stg, 2);
			Assert.Equal(new[] { 1, 1 }, new[] { m_Core.LlStgsysGetJobCount(stg), m_Core.LlStgsysGetPageCount(stg) });

			// The page that remains keeps its number, 2.
			m_Core.LlStgsysConvert(stg, text, "TXT");
			Assert.Equal(new[] { "Page 2", "Record 3" }, File.ReadAllLines(text));
			// With these counts the spool receives the remaining page twice.
			m_Core.LlStgsysPrint(stg, printer, "", 1, 1, 2, LlStgsysPrintFlag.None, "Printing", IntPtr.Zero);
			Assert.Equal(new[] { "Page 2", "Record 3", "Page 2", "Record 3" }, File.ReadAllLines(spool));
			// This removes the first storage file from disk, as the assertion below checks.
			m_Core.LlStgsysDeleteFiles(stg);
			m_Core.LlStgsysStorageClose(stg);
			Assert.False(File.Exists(first));
			// A storage file can be printed by name without opening it, and its output replaces
			// the earlier spool contents.
			m_Core.LlStgsysStoragePrint(second, m_Dir, printer, "", 1, 1, 1, LlStgsysPrintFlag.None, "", IntPtr.Zero);
			Assert.Equal(new[] { "Page 1", "Record 1" }, File.ReadAllLines(spool));
			File.Delete(spool);

			// A newly created storage holds no jobs.
			int created = m_Core.LlStgsysStorageCreate(Path.Combine(m_Dir, "new.ll"), m_Dir);
			Assert.Equal(0, m_Core.LlStgsysGetJobCount(created));
			m_Core.LlStgsysStorageClose(created);
		}
	}
}
