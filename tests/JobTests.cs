/*
 * Exercises LlCore through its public calls, each test starting from the English job and private
 * folder that CoreTest sets up and disposes. Tests write small project files line by line with
 * Project and run definitions, design, print, preview, expressions, options, printer files, mail,
 * RTF objects, database structure and project parameters against them. They then compare what the
 * calls return or what lands on disk. Started prints are closed with LlPrintEnd, several of them
 * after LlPrintAbort.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace evrilix.ListLabel12.Tests
{
	/// <summary>
	/// One test a job of LlCore, through its public calls.
	/// </summary>
	public class JobTests : CoreTest
	{
		[Fact]
		public void OpensAJobWritesDebugOutputAndClosesTheJob()
		{
			// A core of its own, so closing its job leaves the fixture's job untouched; its handle
			// is expected to be positive while open and -1 after LlJobClose.
			using(LlCore core = new LlCore(new ListLabel()))
			{
				core.LlJobOpen((int)LlLanguage.German);
				Assert.True(core.Handle > 0);
				Assert.Equal((int)LlLanguage.German, core.LlGetOption(LlOption.Language));
				Assert.Equal(12, core.LlGetVersion(LlVersion.Major));
				// Standard error is captured at the file-descriptor level, through
				// NativeStandardError, because the output comes from native code. Only text sent
				// between LlSetDebug(On) and LlSetDebug(Off) is expected, so "hidden" must not
				// appear.
				string output = NativeStandardError(() =>
				{
					core.LlDebugOutput("hidden");
					core.LlSetDebug(LlDebug.On);
					core.LlDebugOutput(2, (object)"shown");
					core.LlSetDebug(LlDebug.Off);
					core.LsSetDebug(false);
				});
				// The test expects the 2 passed with "shown" to appear as two spaces of indent
				// before it.
				Assert.Equal("  shown\n", output);
				core.LlJobClose();
				Assert.Equal(-1, core.Handle);
			}
			// Once the engine's job table is full, opening by locale fails with its error.
			List<LlCore> jobs = new List<LlCore>();
			// Keeps opening English jobs until one throws, which fills the job table. The finally
			// disposes every core created, including those whose open failed.
			try
			{
				// The cast to Action chooses the Throws overload for a lambda with no result; the
				// endless loop ends only through the exception.
				Assert.Throws<LLException>((Action)(() => { while(true) { jobs.Add(new LlCore()); jobs[jobs.Count - 1].LlJobOpen((int)LlLanguage.English); } }));
				jobs.Add(new LlCore());
				Assert.Throws<LLException>(() => jobs[jobs.Count - 1].LlJobOpenLCID(1033));
			}
			finally { jobs.ForEach(job => job.Dispose()); }
		}

		[Fact]
		public void DefinesDataAndReadsItBack()
		{
			m_Core.LlDefineVariable("Title", "Orders");
			m_Core.LlDefineVariableExt("Count", "3", LlFieldType.Numeric);
			// Drawing contents are given as a handle; the 42 passed here is checked again by the
			// enumeration below.
			m_Core.LlDefineVariableExtHandle("Logo", new IntPtr(42), LlFieldType.Drawing);
			m_Core.LlDefineField("Name", "Ann");
			m_Core.LlDefineFieldExt("Price", "2", LlFieldType.Numeric);
			m_Core.LlDefineFieldExtHandle("Photo", new IntPtr(7), LlFieldType.Drawing);
			m_Core.LlDefineChartFieldStart();
			m_Core.LlDefineChartFieldExt("Sales", "10", LlFieldType.Numeric);
			m_Core.LlDefineSumVariable("Total", "12");
			Assert.Equal("Orders", m_Core.LlGetVariableContents("Title"));
			Assert.Equal("2", m_Core.LlGetFieldContents("Price"));
			Assert.Equal("10", m_Core.LlGetChartFieldContents("Sales"));
			// The sum variable is read back as a decimal, 12m, while the other contents come back
			// as strings.
			Assert.Equal(12m, m_Core.LlGetSumVariableContents("Total"));
			Assert.Equal(LlFieldType.Numeric, m_Core.LlGetVariableType("Count"));
			Assert.Equal(LlFieldType.Text, m_Core.LlGetFieldType("Name"));

			string name = "", value = "";
			int handle = 0;
			LlFieldType type = LlFieldType.Text;
			// Enumerating with the Drawing type is expected to reach Logo, and the next entry
			// after it to be negative, marking the end.
			int position = m_Core.LlEnumGetFirstVar(LlFieldType.Drawing);
			m_Core.LlEnumGetEntry(position, ref name, ref value, ref handle, ref type);
			Assert.Equal(new object[] { "Logo", 42, LlFieldType.Drawing }, new object[] { name, handle, type });
			Assert.True(m_Core.LlEnumGetNextEntry(position, LlFieldType.Drawing) < 0);
			// Relies on definition order: one step past the first field, Name, is expected to be
			// Price.
			position = m_Core.LlEnumGetNextEntry(m_Core.LlEnumGetFirstField(0), 0);
			m_Core.LlEnumGetEntry(position, ref name, ref value, ref handle, ref type);
			Assert.Equal("Price", name);
			Assert.True(m_Core.LlEnumGetFirstChartField(0) > 0);

			// The project's second line declares a user variable from a formula; read while the
			// print is open, it gives "Orders!" from Title.
			m_Core.LlPrintStart(LlProject.List, Project("data.lst", "Title", "let Heading Title + \"!\""), LlPrintMode.Normal);
			Assert.Equal("Orders!", m_Core.LlGetUserVariableContents("Heading"));
			m_Core.LlPrintAbort();
			m_Core.LlPrintEnd();

			// Restarting the variable and field definitions clears them, so reading the earlier
			// Title and Name now throws.
			m_Core.LlDefineVariableStart();
			m_Core.LlDefineFieldStart();
			Assert.Throws<LLException>(() => m_Core.LlGetVariableContents("Title"));
			Assert.Throws<LLException>(() => m_Core.LlGetFieldContents("Name"));
		}

		[Fact]
		public void DesignsANewProjectWithTheDefinedIdentifiers()
		{
			// The display name set on the parent's dictionary is expected after the table name in
			// the designed project.
			m_Parent.Dictionary.Tables.Add("Orders", "Bestellungen");
			m_Core.LlDefineVariable("Title", "Orders");
			m_Core.LlDefineField("Name", "Ann");
			m_Core.LlDefineSortOrderStart();
			m_Core.LlDefineSortOrder("ByName", "By name");
			m_Core.LlDbAddTable("Orders");
			// The designed file is expected to hold one line per variable, field, sort order and
			// table, and nothing for these prohibitions.
			m_Core.LlDesignerProhibitAction(101);
			m_Core.LlDesignerProhibitFunction("Now");
			m_Core.LlDesignerProhibitEditingObject("Table1");
			string project = Path.Combine(m_Dir, "design.lst");
			m_Core.LlDefineLayout(IntPtr.Zero, "Design", LlProject.List, project);
			Assert.Equal(new[] { "Title", "Name", "sortorder ByName", "table Orders Bestellungen" }, File.ReadAllLines(project));

			// With the sketch extension set to lsk, the sketch of design.lst is expected as
			// design.lsk beside it; sketching a project that does not exist throws.
			m_Core.LlSetFileExtensions(LlProject.List, "lst", "lsp", "lsk");
			m_Core.LlCreateSketch(LlProject.List, project);
			Assert.True(File.Exists(Path.Combine(m_Dir, "design.lsk")));
			Assert.Throws<LLException>(() => m_Core.LlCreateSketch(LlProject.List, Path.Combine(m_Dir, "missing.lst")));

			// A dialog given a preset path is expected to keep it, and one given an empty string
			// to leave it empty.
			string chosen = project, cancelled = "";
			m_Core.LlSelectFileDlgTitleEx(IntPtr.Zero, "Open", LlProject.List, ref chosen);
			m_Core.LlSelectFileDlgTitleEx(IntPtr.Zero, "Open", LlProject.List, ref cancelled);
			Assert.Equal(new[] { project, "" }, new[] { chosen, cancelled });
		}

		[Fact]
		public void PrintsTheRecordsThatMatchTheFilterOnPages()
		{
			// A printer name unique to this run, read back after printing to show that the printer
			// file was used.
			string printer = "lltest-" + Guid.NewGuid().ToString("N");
			m_Core.LlDefineVariable("Title", "Orders");
			m_Core.LlDefineField("Name", "");
			m_Core.LlDefineField("Country", "");
			// The project has the variable, the field, a filter on Country and two lines per page.
			// With four records of which three are DE, Ann and Cem land on page 1 and Dan on page
			// 2.
			string project = Project("print.lst", "Title", "Name", "filter Country = \"DE\"", "lines 2");
			m_Core.LlSetPrinterInPrinterFile(LlProject.List, project, printer);
			List<int> pages = new List<int>();
			// The callback records each notification's parameter; the test expects one per page, 1
			// then 2.
			LlCallbackHandler callback = (message, param) => { pages.Add(param); return 0; };
			m_Core.LlSetNotificationCallback(callback);

			m_Core.LlPrintWithBoxStart(LlProject.List, project, LlPrintMode.Normal, LlBoxType.Normal, IntPtr.Zero, "Printing");
			m_Core.LlPrintSetBoxText("Orders", 0);
			m_Core.LlPrintOptionsDialog(IntPtr.Zero, "Options");
			m_Core.LlPrintOptionsDialogTitle(IntPtr.Zero, "Print", "Options");
			// LlPrint is expected to return true before any record is fed, and each LlPrintFields
			// call returns 0, the filtered-out Bob included.
			Assert.True(m_Core.LlPrint());
			foreach(string record in new[] { "Ann DE", "Bob US", "Cem DE", "Dan DE" })
			{
				m_Core.LlDefineField("Name", record.Split(' ')[0]);
				m_Core.LlDefineField("Country", record.Split(' ')[1]);
				Assert.Equal(0, m_Core.LlPrintFields());
				m_Core.LlPrintUpdateBox();
			}
			Assert.Equal(0, m_Core.LlPrintFieldsEnd());
			Assert.Equal(2, m_Core.LlPrintGetCurrentPage());
			string name = "", port = "";
			// Here the port comes back as a file path. Its lines are read and the file is deleted;
			// each page is expected to start with its number and the title line.
			m_Core.LlPrintGetPrinterInfo(ref name, ref port);
			m_Core.LlPrintEnd();
			Assert.Equal(printer, name);
			Assert.Equal(new[] { 1, 2 }, pages);
			Assert.Equal(new[] { "Page 1", "Title: Orders", "Ann", "Cem", "Page 2", "Title: Orders", "Dan" }, File.ReadAllLines(port));
			File.Delete(port);
			// Starting a print of a project that does not exist throws, so no LlPrintEnd follows.
			Assert.Throws<LLException>(() => m_Core.LlPrintStart(LlProject.List, Path.Combine(m_Dir, "missing.lst"), LlPrintMode.Normal));
		}

		[Fact]
		public void AnswersThePrintsStateWhilePrinting()
		{
			m_Core.LlDefineField("Name", "Ann");
			m_Core.LlDefineChartFieldExt("Sales", "10", LlFieldType.Numeric);
			m_Core.LlPreviewSetTempPath(m_Dir);
			string project = Project("state.lst", "Name", "Sales", "chart Revenue", "chart Costs", "filter Name = \"Ann\"", "sortorder ByName", "lines 3");
			// Before LlPrintStart, asking for the filter expression throws; during the print it
			// returns the filter line's expression.
			Assert.Throws<LLException>(() => m_Core.LlPrintGetFilterExpression());
			m_Core.LlPrintStart(LlProject.List, project, LlPrintMode.Preview);
			Assert.Equal(new[] { 3, 3 }, new[] { m_Core.LlPrintGetItemsPerPage(), m_Core.LlPrintGetItemsPerTable() });
			Assert.True(m_Core.LlPrintWillMatchFilter());
			m_Core.LlPrintFields();
			Assert.True(m_Core.LlPrintDidMatchFilter());
			Assert.Equal(2, m_Core.LlPrintGetRemainingItemsPerTable("Name"));
			Assert.Equal(2, m_Core.LlPrintGetRemainingSpacePerTable("Name", 0));
			Assert.True(m_Core.LlPrintCheckLineFit());
			Assert.Equal("Name = \"Ann\"", m_Core.LlPrintGetFilterExpression());
			Assert.Equal("ByName", m_Core.LlPrintGetSortOrder());
			// The column object is filled in place; one column of Text type with width 3 is
			// expected.
			LlColumn column = new LlColumn();
			Assert.Equal(1, m_Core.LlPrintGetColumnInfo("", 0, column));
			Assert.Equal(new[] { (int)LlFieldType.Text, 3 }, new[] { column.Type, column.Width });

			// The counts trace the two chart lines: one row declared, 1 chart left after disabling
			// Costs, 0 after disabling all, and 2 again after resetting the object states.
			m_Core.LlPrintDeclareChartRow(LlDeclareChartRow.Data);
			Assert.Equal(1, m_Core.LlPrintGetChartObjectCount(LlGetChartObjectCount.Rows));
			m_Core.LlPrintEnableObject("Costs", false);
			Assert.Equal(1, m_Core.LlPrintGetChartObjectCount(LlGetChartObjectCount.Charts));
			m_Core.LlPrintEnableObject(false);
			Assert.Equal(0, m_Core.LlPrintGetChartObjectCount(LlGetChartObjectCount.Charts));
			m_Core.LlPrintResetObjectStates();
			Assert.Equal(2, m_Core.LlPrintGetChartObjectCount(LlGetChartObjectCount.Charts));
			// Resetting the project state is expected to bring the current page back to 0.
			m_Core.LlPrintResetProjectState();
			Assert.Equal(0, m_Core.LlPrintGetCurrentPage());
			// Selecting a label offset throws in a list print but succeeds once the same project
			// is printed as a label below.
			Assert.Throws<LLException>(() => m_Core.LlPrintSelectOffsetEx(IntPtr.Zero));
			m_Core.LlPrintEnd();

			m_Core.LlPrintStart(LlProject.Label, project, LlPrintMode.Preview);
			m_Core.LlPrintSelectOffsetEx(IntPtr.Zero);
			m_Core.LlPrintEnd();
		}

		[Fact]
		public void AnswersWhichIdentifiersAProjectUses()
		{
			string project = Project("used.lst", "Title", "Name", "Sales");
			Assert.Equal(new object[] { "Title", "Name", "Sales" }, m_Core.LlGetUsedIdentifiers(project).ToArray());
			// A project holding only a lines setting uses no identifiers.
			Assert.Empty(m_Core.LlGetUsedIdentifiers(Project("empty.lst", "lines 5")));
			m_Core.LlDefineVariable("Title", "Orders");
			m_Core.LlDefineField("Name", "Ann");
			m_Core.LlDefineChartFieldExt("Sales", "10", LlFieldType.Numeric);
			m_Core.LlPrintStart(LlProject.List, project, LlPrintMode.Normal);
			// Checked while the print is open; Country is neither defined nor named in the
			// project, so it counts as unused.
			Assert.True(m_Core.LlPrintIsVariableUsed("Title"));
			Assert.False(m_Core.LlPrintIsFieldUsed("Country"));
			Assert.True(m_Core.LlPrintIsChartFieldUsed("Sales"));
			m_Core.LlPrintAbort();
			m_Core.LlPrintEnd();
		}

		[Fact]
		public void PreviewsAPrintAndDeletesThePreviewFile()
		{
			m_Core.LlDefineField("Name", "Ann");
			string project = Project("preview.lst", "Name");
			m_Core.LlPreviewSetTempPath(m_Dir);
			m_Core.LlPrintStart(LlProject.List, project, LlPrintMode.Preview);
			m_Core.LlPrintFields();
			m_Core.LlPrintEnd();
			// The preview storage lands beside the project, named with .ll added.
			Assert.True(File.Exists(project + ".ll"));
			m_Core.LlPreviewDisplay(project, m_Dir, IntPtr.Zero);
			// An empty folder is accepted here, but once the preview files are deleted the same
			// call throws.
			m_Core.LlPreviewDisplayEx(project, "", IntPtr.Zero, 0, 0);
			m_Core.LlPreviewDeleteFiles(project, m_Dir);
			Assert.Throws<LLException>(() => m_Core.LlPreviewDisplayEx(project, m_Dir, IntPtr.Zero, 0, 0));
		}

		[Fact]
		public void ParsesAndEvaluatesExpressions()
		{
			m_Core.LlDefineVariableExt("Price", "2", LlFieldType.Numeric);
			m_Core.LlDefineField("Name", "Ann");
			int sum = m_Core.LlExprParse("Price + 3", false);
			Assert.Equal(LlExprType.Number, m_Core.LlExprType(sum));
			Assert.Equal("5", m_Core.LlExprEvaluate(sum));
			// Redefining Price after parsing changes the result, because each evaluation reads the
			// current value: 2+3 gives 5, then 4+3 gives 7.
			m_Core.LlDefineVariableExt("Price", "4", LlFieldType.Numeric);
			Assert.Equal("7", m_Core.LlExprEvaluate(sum));
			m_Core.LlExprFree(sum);
			// Evaluating an expression after LlExprFree throws.
			Assert.Throws<LLException>(() => m_Core.LlExprEvaluate(sum));

			int test = m_Core.LlExprParse("Name + \"!\" = \"Ann!\"", true);
			Assert.Equal(LlExprType.Boolean, m_Core.LlExprType(test));
			Assert.Equal("True", m_Core.LlExprEvaluate(test));
			// Parsed with false, an expression on the field Name is expected to fail with 0, where
			// the earlier parse passed true; the error text names Name.
			Assert.Equal(0, m_Core.LlExprParse("Name", false));
			Assert.Contains("Name", m_Core.LlExprError());
		}

		[Fact]
		public void SetsAndReadsOptions()
		{
			m_Core.LlSetOption(LlOption.AddVarsToFields, 1);
			// Numbers outside the enums, here 99, 98 and 97, go through the int overloads and read
			// back unchanged.
			m_Core.LlSetOption(99, 5);
			Assert.Equal(new[] { 1, 5 }, new[] { m_Core.LlGetOption((int)LlOption.AddVarsToFields), m_Core.LlGetOption(99) });
			m_Core.LlSetOptionString(LlOptionString.ProjectDescription, "Orders");
			m_Core.LlSetOptionString(98, "Other");
			Assert.Equal(new[] { "Orders", "Other" }, new[] { m_Core.LlGetOptionString((int)LlOptionString.ProjectDescription), m_Core.LlGetOptionString(98) });
			m_Core.LlPrintSetOption(LlPrintOption.Copies, 2);
			Assert.Equal(2, m_Core.LlPrintGetOption(LlPrintOption.Copies));
			m_Core.LlPrintSetOptionString(LlPrintOptionString.JobName, "Orders");
			m_Core.LlPrintSetOptionString(97, "Other");
			Assert.Equal(new[] { "Orders", "Other" }, new[] { m_Core.LlPrintGetOptionString((int)LlPrintOptionString.JobName), m_Core.LlPrintGetOptionString(97) });
			m_Core.LlSetDlgboxMode(3);
			Assert.Equal(3, m_Core.LlGetDlgboxMode());
		}

		[Fact]
		public void WritesThePrinterFileAndSavesAndRestoresIt()
		{
			m_Core.LlDefineVariable("Title", "Orders");
			string project = Project("printer.lst", "Title"), printerFile = Path.Combine(m_Dir, "printer.prn");
			// Each printer line is the page index and then the name: 0 for all pages, 1 for the
			// first page. The overload without an index writes index 0.
			m_Core.LlSetPrinterInPrinterFile(LlProject.List, project, "Office");
			m_Core.LlSetPrinterInPrinterFile(LlProject.List, project, LlPrinterIndex.FirstPage, "Letterhead");
			Assert.Equal(new[] { "0 Office", "1 Letterhead" }, File.ReadAllLines(printerFile));
			// Later calls replace the entries at the same index instead of adding lines.
			m_Core.LlSetPrinterInPrinterFile(LlProject.List, project, LlPrinterIndex.AllPages, "Hall", new DEVMODE());
			m_Core.LlSetPrinterInPrinterFile(LlProject.List, project, LlPrinterIndex.FirstPage, "Desk", 0);
			Assert.Equal(new[] { "0 Hall", "1 Desk" }, File.ReadAllLines(printerFile));
			// An empty printer name throws the parameter exception; with a DEVMODE, its message is
			// expected to contain "printer exists".
			Assert.Throws<LL_Parameter_Exception>(() => m_Core.LlSetPrinterInPrinterFile(LlProject.List, project, ""));
			LL_Parameter_Exception e = Assert.Throws<LL_Parameter_Exception>(() => m_Core.LlSetPrinterInPrinterFile(LlProject.List, project, LlPrinterIndex.AllPages, "", new DEVMODE()));
			Assert.Contains("printer exists", e.Message);
			m_Core.LlPrinterSetup(IntPtr.Zero, LlProject.List, project);

			string saved = Path.Combine(m_Dir, "saved.prn");
			m_Core.LlPrintStart(LlProject.List, project, LlPrintMode.Normal);
			// The configuration saved during the print is restored after LlSetPrinterToDefault has
			// cut the file down to one default line.
			m_Core.LlPrintCopyPrinterConfiguration(saved, LlPrinterConfiguration.Save);
			m_Core.LlSetPrinterToDefault(LlProject.List, project);
			Assert.Equal(new[] { "0 Default" }, File.ReadAllLines(printerFile));
			m_Core.LlPrintCopyPrinterConfiguration(saved, LlPrinterConfiguration.Restore);
			Assert.Equal(new[] { "0 Hall", "1 Desk" }, File.ReadAllLines(printerFile));
			m_Core.LlPrintAbort();
			m_Core.LlPrintEnd();

			// Once a defaults folder is set, resetting to default writes printer.prn there
			// instead.
			m_Core.LlSetPrinterDefaultsDir(Directory.CreateDirectory(Path.Combine(m_Dir, "defaults")).FullName);
			m_Core.LlSetPrinterToDefault(LlProject.List, project);
			Assert.True(File.Exists(Path.Combine(m_Dir, "defaults", "printer.prn")));
		}

		[Fact]
		public void SendsAMailWithItsOptions()
		{
			string subject = "Orders " + Guid.NewGuid().ToString("N");
			int mail = m_Core.LsMailJobOpen((int)LlLanguage.English);
			m_Core.LsMailConfigurationDialog(IntPtr.Zero, "Mail", LsMailConfigurationFlags.None, LlLanguage.English);
			m_Core.LsMailSetOptionString(mail, "Subject", subject);
			// Sending fails while no recipient is set. After To is set, the mail appears as a file
			// in the outbox folder under the temp path, found by its unique subject.
			Assert.Throws<LLException>(() => m_Core.LsMailSendFile(mail));
			m_Core.LsMailSetOptionString(mail, "To", "ann@example.org");
			m_Core.LsMailSendFile(mail);
			m_Core.LsMailJobClose(mail);
			string sent = Directory.GetFiles(Path.Combine(Path.GetTempPath(), "outbox")).Single(f => File.ReadAllText(f).Contains(subject));
			Assert.Equal(new[] { "Subject: " + subject, "To: ann@example.org" }, File.ReadAllLines(sent));
			File.Delete(sent);
		}

		[Fact]
		public void EditsAFormulaInTheDialog()
		{
			m_Core.LlDefineVariable("Title", "Orders");
			string formula = "Title + \"!\"";
			// Neither call changes a valid formula, whichever overload or flag is used; an unknown
			// identifier makes the call throw.
			m_Core.LlDlgEditLine(IntPtr.Zero, ref formula, LlFieldType.Text, "Formula", false);
			m_Core.LlDlgEditLine(IntPtr.Zero, ref formula, (int)LlFieldType.Text, "Formula", true);
			Assert.Equal("Title + \"!\"", formula);
			formula = "Missing";
			Assert.Throws<LLException>(() => m_Core.LlDlgEditLine(IntPtr.Zero, ref formula, LlFieldType.Text, "Formula", false));
		}

		[Fact]
		public void KeepsRtfTextAndGivesItPlain()
		{
			int rtf = m_Core.LlRTFCreateObject();
			// The escaped brace \} is text, so the plain form keeps a } and drops the control
			// words \b and \b0.
			m_Core.LlRTFSetText(rtf, "{\\rtf1 \\b Hello\\b0  World\\}}");
			Assert.Equal("{\\rtf1 \\b Hello\\b0  World\\}}", m_Core.LlRTFGetText(rtf, 0));
			Assert.Equal("Hello World}", m_Core.LlRTFGetText(rtf, LlRTFTextMode.Plain, LlRTFContentMode.Raw));
			// Editing a live object returns 0; after LlRTFDeleteObject the same handle gives a
			// negative result instead of throwing.
			Assert.Equal(0, m_Core.LlRTFEditObject(rtf, IntPtr.Zero, IntPtr.Zero, LlProject.List, true));
			m_Core.LlRTFCopyToClipboard(rtf);
			m_Core.LlRTFDisplay(rtf, IntPtr.Zero, new RECT { right = 800, bottom = 600 }, true, IntPtr.Zero);
			m_Core.LlRTFEditorProhibitAction(rtf, 5);
			m_Core.LlRTFDeleteObject(rtf);
			Assert.True(m_Core.LlRTFEditObject(rtf, IntPtr.Zero, IntPtr.Zero, LlProject.List, true) < 0);
		}

		[Fact]
		public void PassesTheDatabaseStructureWithDisplayNames()
		{
			// Only names given a display name get text after them; Orders and ByName have none, so
			// their lines end in a space.
			m_Parent.Dictionary.Tables.Add("Customers", "Kunden");
			m_Parent.Dictionary.Relations.Add("CustomerOrders", "Bestellungen des Kunden");
			m_Parent.Dictionary.SortOrders.Add("ByDate", "Nach Datum");
			m_Core.LlDbAddTable("Customers");
			m_Core.LlDbAddTable("Orders");
			m_Core.LlDbAddTableRelation("Orders", "Customers", "CustomerOrders");
			m_Core.LlDbAddTableSortOrder("Orders", "ByDate");
			m_Core.LlDbAddTableSortOrder("Customers", "ByName");
			string project = Path.Combine(m_Dir, "db.lst");
			m_Core.LlDefineLayout(IntPtr.Zero, "Design", LlProject.List, project);
			Assert.Equal(new[] { "table Customers Kunden", "table Orders ", "relation Orders Customers CustomerOrders Bestellungen des Kunden",
				"sortorder Orders ByDate Nach Datum", "sortorder Customers ByName " }, File.ReadAllLines(project));

			m_Core.LlPrintStart(LlProject.List, project, LlPrintMode.Normal);
			// One root table is expected. With no master table set, Customers is current, with no
			// relation and its ByName order.
			Assert.Equal(1, m_Core.LlPrintDbGetRootTableCount());
			Assert.Equal(new[] { "Customers", "", "ByName" }, new[] { m_Core.LlPrintDbGetCurrentTable(), m_Core.LlPrintDbGetCurrentTableRelation(), m_Core.LlPrintDbGetCurrentTableSortOrder() });
			m_Core.LlPrintAbort();
			m_Core.LlPrintEnd();
			// Setting Orders as the master table makes it current, reached through CustomerOrders
			// and sorted ByDate.
			m_Core.LlDbSetMasterTable("Orders");
			m_Core.LlPrintStart(LlProject.List, project, LlPrintMode.Normal);
			Assert.Equal(new[] { "Orders", "CustomerOrders", "ByDate" }, new[] { m_Core.LlPrintDbGetCurrentTable(true), m_Core.LlPrintDbGetCurrentTableRelation(), m_Core.LlPrintDbGetCurrentTableSortOrder() });
			m_Core.LlPrintAbort();
			m_Core.LlPrintEnd();
		}

		[Fact]
		public void KeepsProjectParametersAndEvaluatesFormulas()
		{
			m_Core.LlDefineVariable("Title", "Orders");
			m_Core.LlSetDefaultProjectParameter("Heading", "Title + \" list\"", LlProjectParameterFlag.Formula);
			m_Core.LlSetDefaultProjectParameter("Author", "Ann", LlProjectParameterFlag.Value);
			LlProjectParameterFlag flags = LlProjectParameterFlag.Value;
			// The flags come back through the ref argument, replacing the Value it started with.
			Assert.Equal("Title + \" list\"", m_Core.LlGetDefaultProjectParameter("Heading", ref flags));
			Assert.Equal(LlProjectParameterFlag.Formula, flags);

			m_Core.LlPrintStart(LlProject.List, Project("params.lst", "Title"), LlPrintMode.Normal);
			// Passing true evaluates the formula to "Orders list" from Title; passing false
			// returns the formula text.
			Assert.Equal("Orders list", m_Core.LlPrintGetProjectParameter("Heading", true, LlProjectParameterFlag.Formula));
			Assert.Equal("Title + \" list\"", m_Core.LlPrintGetProjectParameter("Heading", false, LlProjectParameterFlag.Formula));
			m_Core.LlPrintSetProjectParameter("Author", "Bob", LlProjectParameterFlag.Value);
			Assert.Equal("Bob", m_Core.LlPrintGetProjectParameter("Author", true, LlProjectParameterFlag.Value));
			// Asking for a parameter that was never set throws.
			Assert.Throws<LLException>(() => m_Core.LlPrintGetProjectParameter("Missing", true, LlProjectParameterFlag.Value));
			m_Core.LlPrintAbort();
			m_Core.LlPrintEnd();
		}

		[Fact]
		public void KeepsExtensionParameters()
		{
			m_Core.LlXSetParameter(LlExtensionType.Export, "TXT", "Export.File", "out.txt");
			Assert.Equal("out.txt", m_Core.LlXGetParameter(LlExtensionType.Export, "TXT", "Export.File"));
			// A parameter set for TXT is not visible under PDF, so reading it there throws.
			Assert.Throws<LLException>(() => m_Core.LlXGetParameter(LlExtensionType.Export, "PDF", "Export.File"));
		}

		[Fact]
		public void JoinsHostWindows()
		{
			// Both calls take no window; the test only checks that they complete without throwing.
			m_Core.LlAddCtlSupport(IntPtr.Zero, LlCtlOption.Sizeable, "");
			m_Core.LlViewerProhibitAction(7);
		}
	}
}
