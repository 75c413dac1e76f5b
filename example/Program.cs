// Does the host's part: leaves the "Merge_Infor" record of a plot run in a fresh drawing,
// then runs the command registered as "M_PDF_Merge", as the host does when the user types it.
// Usage: Example OUTPUT.pdf [FILE.pdf TITLE]...
using System.Linq;
using System.Reflection;
using GrxCAD.Runtime;
using GrxCAD.ApplicationServices;
using GrxCAD.DatabaseServices;
using GCAD2023P;

namespace Example
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Document doc = new Document();
			Application.DocumentManager.MdiActiveDocument = doc;
			if (args.Length > 0)
			{
				ResultBuffer data = new ResultBuffer(new TypedValue(90, (args.Length - 1) / 2));
				data.AddRange(args.Select(a => new TypedValue(1, a)));
				using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
				{
					DBDictionary NOD = (DBDictionary)tr.GetObject(doc.Database.NamedObjectsDictionaryId, OpenMode.ForWrite);
					DBDictionary MergeInforDict = new DBDictionary();
					MergeInforDict.SetAt("Merge_Infor", new Xrecord { Data = data });
					NOD.SetAt("Merge_Infor", MergeInforDict);
					tr.Commit();
				}
			}
			MethodInfo command = typeof(PdfMerger).GetMethods().First(m => m.GetCustomAttribute<CommandMethodAttribute>()?.GlobalName == "M_PDF_Merge");
			command.Invoke(new PdfMerger(), null);
		}
	}
}
