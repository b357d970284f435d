// Does the host's part, and no more: creates the report, hands it the pole files, and renders it as a PDF.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MigraDocCore.Rendering;
using OCalcProReporting;
using PPL_Lib;

List<string> arguments = args.ToList();
if (arguments.Remove("--si"))
{
    PPLGridModel.Attribute.UnitsConvention = PPLGridModel.Attribute.UNITS_CONVENTION.SI;
}

// The --si flag is removed above, so the first remaining argument is always the output PDF path
// and every later one is a pole file.
List<FileInfo> poleFiles = arguments.Skip(1).Select(file => new FileInfo(file)).ToList();
PPLMain main = new PPLMain();
Report report = new Report();
report.CreateReport(main, poleFiles);
foreach (FileInfo poleFile in poleFiles)
{
    report.AddPole(main.OpenPole(poleFile), Path.GetFileNameWithoutExtension(poleFile.Name));
}

// The true argument asks for Unicode text in the PDF.
PdfDocumentRenderer renderer = new PdfDocumentRenderer(true);
renderer.Document = report.GetReport();
renderer.RenderDocument();
string output = Path.GetFullPath(arguments[0]);
renderer.Save(output);
Console.WriteLine(output);
