/*
 * Runs one job from start to end. It registers display names on the parent, opens an English job
 * and defines a variable, two fields and a table with a sort order. It then designs a list project
 * in the temp folder and prints three orders to preview. Finally it opens the preview's storage
 * file, converts it to text and echoes it, then deletes the preview files. Any exception is
 * written to standard error and gives exit code 1; success returns 0.
 */
using System;
using System.IO;
using evrilix.ListLabel12;

/// <summary>
/// Designs a list of orders, prints three of them to preview, and reads the preview back.
/// </summary>
internal static class Program
{
	private static int Main()
	{
		try
		{
			ListLabel parent = new ListLabel();
			parent.Dictionary.Tables.Add("Orders", "Customer orders");
			parent.Dictionary.SortOrders.Add("ByDate", "By date");
			using(LlCore core = new LlCore(parent))
			{
				core.LlJobOpen((int)LlLanguage.English);
				Console.WriteLine("Opened job " + core.Handle + " in English.");
				core.LlDefineVariable("Title", "Orders of December");
				core.LlDefineField("Customer", "");
				core.LlDefineFieldExt("Amount", "0", LlFieldType.Numeric);
				core.LlDbAddTable("Orders");
				core.LlDbAddTableSortOrder("Orders", "ByDate");
				Console.WriteLine("Defined the variable Title, the fields Customer and Amount, and the table Orders.");

				string temp = Path.GetTempPath(), project = Path.Combine(temp, "orders.lst");
				// File.Delete does nothing when the file is absent, so this also works on a first
				// run.
				File.Delete(project);
				core.LlDefineLayout(IntPtr.Zero, "Orders", LlProject.List, project);
				Console.WriteLine("Designed " + project + " using " + string.Join(", ", core.LlGetUsedIdentifiers(project).ToArray()) + ".");

				core.LlPreviewSetTempPath(temp);
				core.LlPrintStart(LlProject.List, project, LlPrintMode.Preview);
				core.LlPrint();
				foreach(string[] order in new[] { new[] { "Ann", "120" }, new[] { "Bob", "75" }, new[] { "Cem", "310" } })
				{
					core.LlDefineField("Customer", order[0]);
					core.LlDefineFieldExt("Amount", order[1], LlFieldType.Numeric);
					core.LlPrintFields();
				}
				core.LlPrintEnd();
				Console.WriteLine("Printed three orders to preview.");

				// The preview storage is the project path with .ll added, opened from the same
				// temp folder passed to LlPreviewSetTempPath.
				int stg = core.LlStgsysStorageOpen(project + ".ll", temp, true, false);
				Console.WriteLine("The storage file holds " + core.LlStgsysGetPageCount(stg) + " page(s).");
				string text = Path.Combine(temp, "orders.txt");
				core.LlStgsysConvert(stg, text, "TXT");
				core.LlStgsysStorageClose(stg);
				Console.WriteLine("Converted to text:");
				Console.Write(File.ReadAllText(text));

				core.LlPreviewDeleteFiles(project, temp);
				Console.WriteLine("Deleted the preview files.");
			}
			Console.WriteLine("Disposed the core.");
			return 0;
		}
		catch(Exception e)
		{
			Console.Error.WriteLine(e);
			return 1;
		}
	}
}
