/*
 * Tests the rules LlCore keeps, each through real engine calls on the shared m_Core or on a core
 * made inside the test. They cover language fallback when a job opens, how an abort differs from
 * an error during a print, failed starts, how LlPrintIsVariableUsed answers, the formula dialog,
 * and closing a job on Dispose. Several tests follow a start with LlPrintAbort and LlPrintEnd so
 * that no print is left running.
 */
using System;
using System.IO;
using Xunit;

namespace evrilix.ListLabel12.Tests
{
	/// <summary>
	/// The rules LlCore's comments state, each through an input the engine answers naturally.
	/// </summary>
	public class RuleTests : CoreTest
	{
		[Fact]
		public void FallsBackOverTheLanguagesTheEngineHas()
		{
			using(LlCore core = new LlCore())
			{
				// French is not on offer, so the job falls back to English; LCID 1031 maps to
				// German and 1036 falls back to English the same way.
				core.LlJobOpen((int)LlLanguage.French);
				Assert.Equal((int)LlLanguage.English, core.LlGetOption(LlOption.Language));
				core.LlJobClose();
				core.LlJobOpenLCID(1031);
				Assert.Equal((int)LlLanguage.German, core.LlGetOption(LlOption.Language));
				core.LlJobClose();
				// This job is left open and is closed when the using block disposes the core.
				core.LlJobOpenLCID(1036);
				Assert.Equal((int)LlLanguage.English, core.LlGetOption(LlOption.Language));
			}
			// A mail job asked for in French still opens and returns a positive handle.
			int mail = m_Core.LsMailJobOpen((int)LlLanguage.French);
			Assert.True(mail > 0);
			m_Core.LsMailJobClose(mail);
		}

		[Fact]
		public void AUserAbortLeavesThePrintRunningAndAnErrorEndsIt()
		{
			m_Core.LlDefineField("Name", "Ann");
			string project = Project("abort.lst", "Name"), broken = Project("broken.lst", "Name", "Undefined");
			// After an abort, the print calls report it (false, or -998) without throwing, and the
			// print keeps running until LlPrintEnd.
			m_Core.LlPrintStart(LlProject.List, project, LlPrintMode.Normal);
			m_Core.LlPrintAbort();
			Assert.False(m_Core.LlPrint());
			Assert.Equal(-998, m_Core.LlPrintFields());
			Assert.Equal(-998, m_Core.LlPrintFieldsEnd());
			Assert.True(m_Core.IsPrinting);
			m_Core.LlPrintEnd();

			// The project names an undefined field, so the first print call throws and ends the
			// print itself, which lets the next LlPrintStart run without an LlPrintEnd.
			m_Core.LlPrintStart(LlProject.List, broken, LlPrintMode.Normal);
			Assert.Throws<LLException>(() => m_Core.LlPrint());
			Assert.False(m_Core.IsPrinting);
			m_Core.LlPrintStart(LlProject.List, broken, LlPrintMode.Normal);
			Assert.Throws<LLException>(() => m_Core.LlPrintFields());
			Assert.False(m_Core.IsPrinting);
		}

		[Fact]
		public void AFailedStartLeavesThePrintStateAsItWas()
		{
			string project = Project("orders.lst", "Name");
			m_Core.LlDefineField("Name", "Ann");
			Assert.Throws<LLException>(() => m_Core.LlPrintStart(LlProject.List, Path.Combine(m_Dir, "missing.lst"), LlPrintMode.Normal));
			Assert.False(m_Core.IsPrinting);
			m_Core.LlPrintStart(LlProject.List, project, LlPrintMode.Normal);
			// A second start while a print runs throws but leaves the first print running, so it
			// still needs an abort and an end.
			Assert.Throws<LLException>(() => m_Core.LlPrintWithBoxStart(LlProject.List, project, LlPrintMode.Normal, LlBoxType.Normal, IntPtr.Zero, "Again"));
			Assert.True(m_Core.IsPrinting);
			m_Core.LlPrintAbort();
			m_Core.LlPrintEnd();
		}

		[Fact]
		public void AnswersIsUsedFromThePendingListThenThePrintStateThenTheEngine()
		{
			m_Core.LlDefineVariable("Customer.Name", "Ann");
			m_Core.LlDefineVariable("Title", "Orders");
			string unusable = Project("unusable.lst", "Customer.Name", "filter Customer.Name +");
			// Before any start, a defined variable counts as used.
			Assert.True(m_Core.LlPrintIsVariableUsed("Title"));
			// The filter formula "Customer.Name +" makes the start fail after the project's fields
			// are known.
			Assert.Throws<LLException>(() => m_Core.LlPrintStart(LlProject.List, unusable, LlPrintMode.Normal));
			// After that failed start the exact lookup is case-sensitive and drops Title, but the
			// pattern "Title*" still matches.
			Assert.True(m_Core.LlPrintIsVariableUsed("Customer.Name"));
			Assert.False(m_Core.LlPrintIsVariableUsed("customer.name"));
			Assert.False(m_Core.LlPrintIsVariableUsed("Title"));
			Assert.True(m_Core.LlPrintIsVariableUsed("Title*"));
			// After the failed box start, Title counts as used again.
			Assert.Throws<LLException>(() => m_Core.LlPrintWithBoxStart(LlProject.List, unusable, LlPrintMode.Normal, LlBoxType.Normal, IntPtr.Zero, "Print"));
			Assert.True(m_Core.LlPrintIsVariableUsed("Title"));

			m_Core.LlPrintStart(LlProject.List, Project("customers.lst", "Customer.Name"), LlPrintMode.Normal);
			// While a print runs, "Customer.*" matches only what the running project uses.
			Assert.True(m_Core.LlPrintIsVariableUsed("Customer.*"));
			m_Core.LlPrintAbort();
			m_Core.LlPrintEnd();
			m_Core.LlPrintStart(LlProject.List, Project("title.lst", "Title"), LlPrintMode.Normal);
			Assert.False(m_Core.LlPrintIsVariableUsed("Customer.*"));
			m_Core.LlPrintAbort();
			m_Core.LlPrintEnd();
		}

		[Fact]
		public void TheFormulaDialogOffersFieldsOnlyWhileItRuns()
		{
			m_Core.LlDefineField("Name", "Ann");
			string formula = "Name";
			// With the last argument true the dialog accepts the Name field, and AddVarsToFields
			// reads 0 afterwards.
			m_Core.LlDlgEditLine(IntPtr.Zero, ref formula, LlFieldType.Text, "Formula", true);
			Assert.Equal(0, m_Core.LlGetOption(LlOption.AddVarsToFields));
			// With the last argument false the same formula throws and is left unchanged.
			Assert.Throws<LLException>(() => m_Core.LlDlgEditLine(IntPtr.Zero, ref formula, LlFieldType.Text, "Formula", false));
			Assert.Equal("Name", formula);
		}

		[Fact]
		public void DisposeClosesTheOpenJobOnce()
		{
			ListLabel parent = new ListLabel();
			parent.EnableCallbacks = true;
			LlCore core = new LlCore(parent);
			core.LlJobOpen((int)LlLanguage.English);
			int handle = core.Handle;
			// A second Dispose must do nothing, and the handle ends up as -1.
			core.Dispose();
			core.Dispose();
			Assert.Equal(-1, core.Handle);
			using(LlCore next = new LlCore())
			{
				next.LlJobOpen((int)LlLanguage.English);
				// The new job gets the old handle back, which shows that the first job was closed.
				Assert.Equal(handle, next.Handle);
			}
		}
	}
}
