/*
 * Drives the report the way the host does. Pole XML is written to temporary files, CreateReport
 * gets the whole list, AddPole gets each opened pole, and the test then reads the single table in
 * the document's last section. Pole and Guy build files whose underscored attribute names the stub
 * reader turns into the spaced value names the load info reads. The checks cover the report's
 * title and group type, applicability before and after filtering, page layout and unit labels,
 * cell texts, ShowReport's exception and the state after Reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using PPL_Lib;
using Xunit;

namespace OCalcProReporting.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// xUnit creates a new instance for each fact, but within one test every Run call shares
        /// this PPLMain and Report.
        /// </summary>
        private PPLMain cPPLMain = new PPLMain();
        private Report cReport = new Report();

        /// <summary>
        /// Every pole has the same number and structure type, a moment capacity of 52000 and a
        /// vertical capacity of 40000. Only the ground-line moment, vertical load and guys vary,
        /// and all guys go under one anchor. With no guys, the anchor is still written but stays
        /// empty, so the pole counts as unguyed.
        /// </summary>
        private static string Pole(string pGLMoment, string pVerticalLoad, params string[] pGuys)
        {
            return "<PPLPole Pole_Number='P-101-NORTH-SPAN' StructureType='Dead_End' Moment_Capacity='52000' GL_Moment='" + pGLMoment
                + "' Vertical_Capacity='40000' Vertical_Load='" + pVerticalLoad + "'><PPLAnchor>" + string.Concat(pGuys) + "</PPLAnchor></PPLPole>";
        }

        private static string Guy(string pRatedTensileStrength, string pMaxTension)
        {
            return "<PPLGuyBrace Rated_Tensile_Strength='" + pRatedTensileStrength + "' Max_Tension='" + pMaxTension + "'/>";
        }

        // The host's part, on pole files written into a folder named Line7.
        private Table Run(params string[] pPoles)
        {
            // The random folder keeps runs apart. Its last part, Line7, is the text the header
            // test expects.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Line7")).FullName;
            List<FileInfo> files = new List<FileInfo>();
            for (int i = 0; i < pPoles.Length; ++i)
            {
                // Files are named by index ("0.xml", "1.xml"), and that file name is passed as the
                // pole name. The pole number shown in the rows comes from the file's contents.
                files.Add(new FileInfo(Path.Combine(folder, i + ".xml")));
                File.WriteAllText(files[i].FullName, pPoles[i]);
            }
            cReport.CreateReport(cPPLMain, files);
            foreach (FileInfo file in files)
            {
                cReport.AddPole(cPPLMain.OpenPole(file), file.Name);
            }
            // Single throws unless the last section holds exactly one table.
            return cReport.GetReport().LastSection.Elements.OfType<Table>().Single();
        }

        private static string Text(Paragraph pParagraph)
        {
            // Text runs give their content, and any other element counts as "\n", so a cell spread
            // over two lines reads as "P-101-NORTH-\nSPAN".
            return string.Concat(pParagraph.Elements.Cast<DocumentObject>().Select(element => element is Text text ? text.Content : "\n"));
        }

        private static string[] Texts(Row pRow)
        {
            // Only the first paragraph of each cell is read.
            return pRow.Cells.Cast<Cell>().Select(cell => Text((Paragraph)cell.Elements[0])).ToArray();
        }

        [Fact]
        public void OffersItselfAsAGroupReportUntilFiltered()
        {
            Assert.Equal(ReportTemplate.REPORT_TYPE.GROUP, cReport.Type);
            Assert.All(new[] { cReport.Name, cReport.Description, cReport.ToString() }, name => Assert.Equal("Safety Factor Summary", name));
            Assert.True(cReport.IsApplicable(cPPLMain, null) && cReport.IsApplicableForType(PPLMain.POLE_TYPE.WOOD));
            cReport.Filtered = true;
            Assert.False(cReport.IsApplicable(cPPLMain, null) || cReport.IsApplicableForType(PPLMain.POLE_TYPE.WOOD));
        }

        [Fact]
        public void CreatesALandscapeHeaderOfTheLineWithMomentsInTheUnitsConvention()
        {
            Table table = Run(Pole("31000", "2500"));
            Section section = cReport.GetReport().LastSection;
            Assert.Equal("Line7", Text((Paragraph)section.Elements[1]));
            Assert.Equal(Orientation.Landscape, section.PageSetup.Orientation);
            Assert.Equal(8, table.Columns.Count);
            // The range [3..5] takes header cells 3 and 4. Judging by the values in row 1, these
            // are the moment capacity and ground-line moment columns.
            Assert.All(Texts(table.Rows[0])[3..5], label => Assert.EndsWith("(lb-ft)", label));

            // The units convention is static, so the finally block restores imperial before other
            // tests run.
            PPLGridModel.Attribute.UnitsConvention = PPLGridModel.Attribute.UNITS_CONVENTION.SI;
            try
            {
                table = Run(Pole("31000", "2500"));
                Assert.All(Texts(table.Rows[0])[3..5], label => Assert.EndsWith("(N-M)", label));
                // In newton-metres, 52000 × 1.3558179483 ≈ 70502.53 and 31000 × 1.3558179483 ≈
                // 42030.36, shown to one decimal.
                Assert.Equal(new[] { "70502.5", "42030.4" }, Texts(table.Rows[1])[3..5]);
            }
            finally
            {
                PPLGridModel.Attribute.UnitsConvention = PPLGridModel.Attribute.UNITS_CONVENTION.IMPERIAL;
            }
        }

        [Fact]
        public void AddsARowOfThePoleFilesValues()
        {
            Table table = Run(Pole("31000", "2500", Guy("6650", "2400")));
            // The factors are 52000 / 31000 ≈ 1.677, shown as "1.68"; 40000 / 2500 = 16, shown as
            // "16.00"; and 6650 / 2400 ≈ 2.771, shown as "2.77". The pole number and Dead_End each
            // appear on two lines.
            Assert.Equal(new[] { "P-101-NORTH-\nSPAN", "Dead\nEnd", "Guyed", "52000.0", "31000.0", "1.68", "16.00", "2.77" }, Texts(table.Rows[1]));
        }

        [Fact]
        public void ShowsOutOfRangeFactorsAsDashesAndTakesTheWorstGuy()
        {
            Table table = Run(Pole("100", "0"), Pole("31000", "2500", Guy("6650", "2400"), Guy("3000", "2000")), Pole("31000", "2500", Guy("6650", "0")));
            // The first pole's factors, 52000 / 100 = 520 and 40000 / 0, both show as dashes, and
            // with no guy the last cell reads N/A.
            Assert.Equal(new[] { "P-101-NORTH-\nSPAN", "Dead\nEnd", "Unguyed", "52000.0", "100.0", " - - ", " - - ", "N/A" }, Texts(table.Rows[1]));
            // The second pole's guys give 6650 / 2400 ≈ 2.77 and 3000 / 2000 = 1.5, and the row
            // shows the smaller, 1.50.
            Assert.Equal("1.50", Texts(table.Rows[2])[7]);
            // A guy with zero tension gives 6650 / 0, which also shows as dashes.
            Assert.Equal(" - - ", Texts(table.Rows[3])[7]);
        }

        [Fact]
        public void RefusesToShowItselfAlone()
        {
            Assert.Throws<NotImplementedException>(() => cReport.ShowReport(cPPLMain, null));
        }

        [Fact]
        public void ResetsForTheNextReport()
        {
            Run(Pole("31000", "2500"));
            cReport.Reset();
            Assert.Null(cReport.GetReport());
            // After Reset, a run with no pole files still yields exactly one table, holding only
            // its header row.
            Assert.Single(Run().Rows);
        }
    }
}
