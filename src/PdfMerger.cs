/*
 * Merges a list of PDF files into one output file from inside the CAD host. The M_PDF_Merge
 * command first calls Merge_Information_Read, which fills a count, an output path and parallel
 * arrays of source paths and titles from an Xrecord in the drawing's named objects dictionary. It
 * then passes these to MergePdfFiles, which uses iTextSharp to copy every page of each source into
 * the output and adds one bookmark per page. A source that cannot be read or copied aborts the
 * merge, deletes the partly written output and shows a message box.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.util;
using System.Windows.Forms;
using GrxCAD.Runtime;
using GrxCAD.ApplicationServices;
using GrxCAD.DatabaseServices;
using GrxCAD.Geometry;
using GrxCAD.EditorInput;
using iTextSharp;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Application = GrxCAD.ApplicationServices.Application;
using Document = GrxCAD.ApplicationServices.Document;

namespace GCAD2023P
{
	public class PdfMerger
	{
		//读取pdf合并信息
		public void Merge_Information_Read(ref int Plot_Num,ref string outputFile, string[] files, string[] names)
		{
			//获取当前文档、数据库
			Document doc = Application.DocumentManager.MdiActiveDocument; //访问当前图形
			Database db = doc.Database; 					              //用于访问doc的图形数据
			Editor ed = doc.Editor;						                  //命令行信息交互，创建选择集

			using (Transaction tr = db.TransactionManager.StartTransaction())//开启事务，用于读数据
			{
				//--------------------------------------------------------------------------------------------------------
				DBDictionary NOD = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
				if (NOD.Contains("Merge_Infor") == true)  //判断词典内是否有同名的子词典
				{
					DBDictionary MergeInforDict = tr.GetObject(NOD.GetAt("Merge_Infor"), OpenMode.ForRead) as DBDictionary;
					Xrecord myXrecord = tr.GetObject(MergeInforDict.GetAt("Merge_Infor"), OpenMode.ForRead) as Xrecord;
					//--------------------------------------------------------------
					int ii = 0;
					// The record holds the count at index 0 and the output path at index 1, then
					// path/title pairs. For example, index 4 goes to files[1] and index 5 goes to
					// names[1].
					foreach (TypedValue ts in myXrecord.Data)
					{
						if (ii == 0)         //前 1 行 : Pdf文件数
							Plot_Num= Convert.ToInt32(ts.Value);
						else if (ii == 1)    //第 2 行 : 合并后的文件名
							outputFile = Convert.ToString(ts.Value);
						else if (ii % 2 == 0)//第 3 行起,偶： pdf路径名 
							files[ii / 2 - 1 ] = Convert.ToString(ts.Value);
						else                 //第 4 行起,奇: pdf文件名
							names[ii / 2 - 1] = Convert.ToString(ts.Value);
						ii++;
					}
				}
				//--------------------------------------------------------------------------------------------------------
				tr.Commit();
			}
		}
		
		//使用itextsharp，合并pdf
		static void MergePdfFiles(string[] sourcePdfs, string[] names,int Plot_Num, string outputPdf)
		{
			//1.定义变量
			iTextSharp.text.pdf.PdfReader reader = null;
			iTextSharp.text.Document doc = new iTextSharp.text.Document();
			iTextSharp.text.pdf.PdfImportedPage page = null;
			iTextSharp.text.pdf.PdfCopy pdfCopy = null;
			FileStream output = null;
			//2.循环pdf文件
			int pages = 0;
			List<INullValueDictionary<string, object>> TreeNode = new List<INullValueDictionary<string, object>>();
			for (int i = 0; i < Plot_Num; i++)
			{
				//for i
				//2.1 打开pdf文件
				try { reader = new iTextSharp.text.pdf.PdfReader(sourcePdfs[i]); }
				catch
				{
					doc.Close();
					File.Delete(outputPdf);
					MessageBox.Show("文件< " + sourcePdfs[i] + " >出错，无法合并!\n\n可能原因：\n\n      1、该文件生成出错\n\n      2、电脑上装有加密软件，导致该文件被加密", "MPR2提示");
					return; //执行完此代码后，直接结束当前函数
				}//Catch
				
				//->修复Pdf导出的不规范性
				reader.ConsolidateNamedDestinations();

				//2.2 读取该pdf的页数n1
				int n1 = reader.NumberOfPages;

				//2.3 创建输出pdf
				if (i == 0)
				{
					// The output document's page size comes from page 1 of the first source,
					// including its rotation.
					doc = new iTextSharp.text.Document(reader.GetPageSizeWithRotation(1));//获取第一页大小为输出Pdf的Document大小
					// The stream is kept in output so that the page-copy error path can close it
					// directly.
					pdfCopy = new iTextSharp.text.pdf.PdfCopy(doc, output = new FileStream(outputPdf, FileMode.Create));
					doc.Open();	//打开Pdf，供后续的写功能
				}//If

				//特别注意! 这个循环要放到第一个Pdf读取后再执行
				for (int j = 1; j <= n1; j++)
				{
					try
					{
						// The PdfCopy writer is created in the i == 0 block, so page copying has
						// to come after that block.
						page = pdfCopy.GetImportedPage(reader, j);//导出第j页
						pdfCopy.AddPage(page);//添加到输出Pdf文件中去
					}
					catch
					{
						// e.g. a copy-protected file: the output may have no page yet, so doc.Close() would throw
						reader.Close();
						output.Close();
						File.Delete(outputPdf);
						MessageBox.Show("文件< " + sourcePdfs[i] + " >出错，无法合并!\n\n可能原因：\n\n      1、该文件生成出错\n\n      2、电脑上装有加密软件，导致该文件被加密", "MPR2提示");
						return;
					}//Catch
					// The pages counter runs across all sources, so bookmark targets are output
					// page numbers. For example, sources of 2 and 3 pages give bookmarks for pages
					// 1–2 titled with the first name and pages 3–5 titled with the second.
					pages++;
					INullValueDictionary<string, object> subChapter = new NullValueDictionary<string, object>
					{
						["Action"] = "GoTo",
						["Title"] = names[i],
						["Page"] = pages + " Fit"
					};

					TreeNode.Add(subChapter);//添加
				}//For j

				//关闭当前读取到的Pdf
				reader.Close();
			}//For i

			// Outlines and the page mode are set before doc.Close(), because closing is what
			// writes them into the file. The viewer then opens with the bookmark pane shown.
			pdfCopy.Outlines = TreeNode;
			pdfCopy.ViewerPreferences = iTextSharp.text.pdf.PdfWriter.PageModeUseOutlines;

			doc.Close();//关闭生成的Pdf文件，pdf格式的检查

		}//MergePdfFiles

		//Acad定义的命令
		[CommandMethod("M_PDF_Merge")]
		public void M_PDF_Merge()
		{
			//-->获取活动文档
			Document doc = Application.DocumentManager.MdiActiveDocument;
			Database db = doc.Database;
			Editor ed = doc.Editor;

			//变量定义
			int Plot_Num=0;
			string outputFile="";
			// The files and names arrays have 2000 slots each, filled by index from the record's
			// path/title pairs.
			string[] files = new string[2000];
			string[] names = new string[2000];

			Merge_Information_Read(ref Plot_Num, ref outputFile, files, names);
			// A missing Merge_Infor dictionary leaves Plot_Num at 0, so the command ends here
			// before any output file is created.
			if (Plot_Num <= 0)
			{
				ed.WriteMessage("\nPdf Page Num = 0 ! Quit！\n");
				return;
			}

			MergePdfFiles(files, names, Plot_Num, outputFile); //生成Pdf文件
			return;
		}//!!End
	}//!!End PdfMerger
}
