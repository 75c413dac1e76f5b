/*
 * Runs Example.Program.Main end to end against small PDFs made with iTextSharp in a random temp
 * folder, which Dispose deletes. A WinForms timer polls every 200 ms, closes the first open form
 * and keeps its caption in the caption field, so the tests can check which message box appeared.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

public class PdfMergerTests : IDisposable
{
	readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
	readonly Timer timer = new Timer { Interval = 200 };
	string caption;

	// Closes the message box that the command shows, so that no test waits on it.
	public PdfMergerTests()
	{
		timer.Tick += (s, e) =>
		{
			if (Application.OpenForms.Count > 0)
			{
				caption = Application.OpenForms[0].Text;
				Application.OpenForms[0].Close();
			}
		};
		timer.Start();
	}

	public void Dispose()
	{
		timer.Dispose();
		Directory.Delete(dir, true);
	}

	/// <summary>
	/// Writes one page per count, each showing "name i", and returns the full path; an owner
	/// password adds 128-bit standard encryption with printing as the only permission.
	/// </summary>
	string MakePdf(string name, int pages, string owner = null)
	{
		string path = Path.Combine(dir, name);
		Document doc = new Document();
		PdfWriter writer = PdfWriter.GetInstance(doc, new FileStream(path, FileMode.Create));
		if (owner != null)
			writer.SetEncryption(null, Encoding.ASCII.GetBytes(owner), PdfWriter.ALLOW_PRINTING, PdfWriter.STANDARD_ENCRYPTION_128);
		doc.Open();
		for (int i = 1; i <= pages; i++)
		{
			doc.NewPage();
			doc.Add(new Paragraph(name + " " + i));
		}
		doc.Close();
		return path;
	}

	[Fact]
	public void MergesPagesWithOneBookmarkEach()
	{
		string output = Path.Combine(dir, "out.pdf");
		Example.Program.Main(new[] { output, MakePdf("a.pdf", 3), "A", MakePdf("b.pdf", 2), "B" });

		PdfReader reader = new PdfReader(output);
		Assert.Equal(5, reader.NumberOfPages);
		// Each bookmark's Page entry holds the page number followed by its fit mode, so the joined
		// strings end in "Fit".
		string[] marks = SimpleBookmark.GetBookmark(reader).Select(m => m["Title"] + " " + m["Page"]).ToArray();
		// Numbering runs on across files: a.pdf's 3 pages get 1 to 3 under "A", and b.pdf's 2
		// pages get 4 and 5 under "B".
		Assert.Equal(new[] { "A 1 Fit", "A 2 Fit", "A 3 Fit", "B 4 Fit", "B 5 Fit" }, marks);
	}

	[Fact]
	public void QuitsWithoutRecord()
	{
		StringWriter console = new StringWriter();
		Console.SetOut(console);
		// With no arguments no record is stored, so the command reports zero pages and creates no
		// file in the folder.
		Example.Program.Main(new string[0]);
		Assert.Contains("Pdf Page Num = 0 ! Quit！", console.ToString());
		Assert.Empty(Directory.GetFiles(dir));
	}

	[Fact]
	public void UnreadableSourceShowsMessageAndLeavesNoOutput()
	{
		string output = Path.Combine(dir, "out.pdf");
		// a file that can't be opened, then one that opens but whose pages can't be copied
		foreach (string[] args in new[] { new[] { output, MakePdf("a.pdf", 1), "A", Path.Combine(dir, "missing.pdf"), "B" }, new[] { output, MakePdf("p.pdf", 1, "owner"), "P" } })
		{
			// Reset before each run so that a caption left over from the first case can't satisfy
			// the second.
			caption = null;
			Example.Program.Main(args);

			Assert.Equal("MPR2提示", caption);
			Assert.False(File.Exists(output));
		}
	}
}
