/*
 * Builds a landscape group report containing one table with a row per pole: pole number, structure
 * type, guying status, bending moment figures and three safety factors. CreateReport must run
 * first. It stores the PPLMain, creates the document, writes a header named after the folder of
 * the first selected file, and adds an eight-column table with a unit-aware header row. AddPole
 * then appends one row per call. Most of each row's values are read from PPLMain's capacity
 * summary and current pole load info. GetReport hands back the finished document, and Reset clears
 * the three shared fields.
 */
using System;
using System.Collections.Generic;

using System.IO;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;

using PPL_Lib;

namespace OCalcProReporting
{
    public class Report : ReportTemplate
    {
        /// <summary>
        /// Set by CreateReport and cleared by Reset; AddPole writes into this document and its
        /// table, so calling AddPole before CreateReport throws a NullReferenceException.
        /// </summary>
        private Document cDocument;
        private Table safetyFactorSumTable;
        private PPLMain cPPLMain;

        public override ReportTemplate.REPORT_TYPE Type { get { return ReportTemplate.REPORT_TYPE.GROUP; } }

        public override string Name { get { return "Safety Factor Summary"; } }

        public override string Description { get { return "Safety Factor Summary"; } }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// The pole and main object are ignored; the answer depends only on the Filtered flag.
        /// </summary>
        public override bool IsApplicable(PPLMain pPPLMain, PPLPole pPole)
        {
            if (Filtered)
            {
                return false;
            }

            return true;
        }

        public override bool IsApplicableForType(PPLMain.POLE_TYPE pType)
        {
            if (Filtered)
            {
                return false;
            }

            return true;
        }

        public override void CreateReport(PPLMain pPPLMain, List<FileInfo> pSelectedFiles)
        {
            cPPLMain = pPPLMain;
            cDocument = new Document();

            string cPoleLine = string.Empty;

            // Only the parent folder name of the first file is used. For example, a file at
            // jobs/LineA/p1.pplx gives directory jobs/LineA, so cPoleLine becomes LineA. If the
            // path has no separator, LastIndexOf returns -1 and the whole directory string is
            // used. An empty list leaves cPoleLine empty.
            foreach (FileInfo fi in pSelectedFiles)
            {
                string directory = Path.GetDirectoryName(fi.FullName);

                int indexLastSlash = directory.LastIndexOf(Path.DirectorySeparatorChar);
                cPoleLine = directory.Substring(indexLastSlash + 1);

                // Only use the first filename because they are all the same.
                break;
            }

            cPPLMain.BuildStandardGroupReportHeader(cDocument, "Safety Factor Summary Report", cPoleLine);

            // Make the report orientation Landscape
            cDocument.DefaultPageSetup.Orientation = MigraDocCore.DocumentObjectModel.Orientation.Landscape;
            // The last section is set as well as the default, so the section the header already
            // added is landscape too.
            cDocument.LastSection.PageSetup.Orientation = MigraDocCore.DocumentObjectModel.Orientation.Landscape;

            // An empty paragraph with a thin blue top border draws a divider line below the
            // header.
            Paragraph buffer = cDocument.LastSection.AddParagraph("\n");
            buffer.Format.Borders.Top.Color = Colors.Blue;
            buffer.Format.Borders.Top.Width = new Unit(0.025, UnitType.Inch);
            buffer.Format.Alignment = ParagraphAlignment.Center;

            cDocument.LastSection.AddParagraph("\n");

            safetyFactorSumTable = cDocument.LastSection.AddTable();
            safetyFactorSumTable.Format.Alignment = ParagraphAlignment.Center;
            safetyFactorSumTable.Borders.Color = Colors.Blue;

            //Create table
            for (int i = 0; i < 8; ++i)
            {
                // Eight columns of 1.2 inches give a table 9.6 inches wide. The column indexes 0
                // to 7 match the cells AddPole fills.
                Column column = safetyFactorSumTable.AddColumn();
                column.Width = new Unit(1.2, UnitType.Inch);
            }

            Row row = safetyFactorSumTable.AddRow();
            row[0].AddParagraph("Pole");
            row[1].AddParagraph("Structure\nType");
            row[2].AddParagraph("Guying\nStatus");
            // The unit labels follow the same SI check that AddPole uses to pick Newton-metres or
            // foot-pounds for column 4.
            if (PPLGridModel.Attribute.UnitsConvention == PPLGridModel.Attribute.UNITS_CONVENTION.SI)
            {
                row[3].AddParagraph("Bending\nMoment\nCapacity\n(N-M)");
                row[4].AddParagraph("Bending\nMoment\nat GL\n(N-M)");
            }
            else
            {
                row[3].AddParagraph("Bending\nMoment\nCapacity\n(lb-ft)");
                row[4].AddParagraph("Bending\nMoment\nat GL\n(lb-ft)");
            }
            row[5].AddParagraph("Pole\nBending\nSafety\nFactor");
            row[6].AddParagraph("Vertical\nLoad\nSafety\nFactor");
            row[7].AddParagraph("Guy\nSafety\nFactor");
        }

        public override void AddPole(PPLPole pPole, string pPoleName)
        {

            // Poll the Capacity Summary Report until it has finished
            while (cPPLMain.cCapReport.poleCapacitySummary1.GuyWireStatus.Text.EndsWith("..."))
            {
                // The loop runs while the guying status text ends in "...". Each pass sleeps 500
                // ms on the calling thread and then refreshes the summary view. The loop ends only
                // once the text stops ending in "...".
                System.Threading.Thread.Sleep(500);
                cPPLMain.UpdateCapacitySummaryView();
            }

            // Rows are appended in the order AddPole is called.
            Row row = safetyFactorSumTable.AddRow();

            // Column[0] = Pole
            row[0].AddParagraph(cPPLMain.WrapString(pPole.GetValueAndConvertToString("Pole Number"), 12));

            // Column[1] = Structure Type
            row[1].AddParagraph(pPole.StructureType.ToString().Replace("_", "\n"));

            // Column[2] = Guying Status
            row[2].AddParagraph(cPPLMain.cCapReport.poleCapacitySummary1.GuyWireStatus.Text.Replace(" / ", "\n"));

            // Column[3] = Bending Moment Capacity
            row[3].AddParagraph(cPPLMain.CurrentPoleLoadInfo.BendingMomentCapacityAtHeight(0).ToString("0.0"));

            // Column[4] = Bending Moment at GL
            row[4].AddParagraph((PPLGridModel.Attribute.UnitsConvention == PPLGridModel.Attribute.UNITS_CONVENTION.SI ? cPPLMain.CurrentPoleLoadInfo.GLMoment(true).cNewtonMeters : cPPLMain.CurrentPoleLoadInfo.GLMoment(true).cFootLbs).ToString("0.0"));

            // Column[5] = Pole Bending Safety Factor
            double cPoleFactorOfSafety = cPPLMain.CurrentPoleLoadInfo.PoleFactorOfSafety(cPPLMain.GetPole());
            // Factors above 100, NaN or infinite are shown as " - - ". For example, 150 gives " -
            // - " and 1.5 gives "1.50".
            if ((cPoleFactorOfSafety > 100) || (Double.IsNaN(cPoleFactorOfSafety)) || (Double.IsInfinity(cPoleFactorOfSafety)))
            {
                row[5].AddParagraph(" - - ");
            }
            else
            {
                row[5].AddParagraph(cPoleFactorOfSafety.ToString("0.00"));
            }

            // Column[6] = Vertical Load Safety Factor
            double cVerticalSafetyFactor = cPPLMain.CurrentPoleLoadInfo.VerticalCapacity() / cPPLMain.CurrentPoleLoadInfo.VerticalLoadAtHeight(cPPLMain.CurrentPoleLoadInfo.BucklingColumnHeight()).cForceVertical;

            // The factor is vertical capacity divided by the vertical force at the buckling column
            // height. For example, 30000 / 10000 = 3 and shows as "3.00". A zero load makes the
            // division infinite, or NaN if both are zero, so the cell shows dashes.
            if ((cVerticalSafetyFactor > 100) || (Double.IsNaN(cVerticalSafetyFactor)) || (Double.IsInfinity(cVerticalSafetyFactor)))
            {
                row[6].AddParagraph(" - - ");
            }
            else
            {
                row[6].AddParagraph(cVerticalSafetyFactor.ToString("0.00"));
            }

            // Column[7] = Guy Safety factor
            double cWorstGuyTensileRatio = double.NaN;
            // The text stays "N/A" when no guy brace is found.
            string guyTensileRatioString = "N/A";
            // Only anchors directly under the pole, and guy braces directly under those anchors,
            // are examined.
            foreach (PPLElement child in pPole.Children)
            {
                if (child is PPLAnchor)
                {
                    foreach (PPLElement childrenOfAnchor in child.Children)
                    {
                        if (childrenOfAnchor is PPLGuyBrace)
                        {
                            PPLGuyBrace.GuyBraceReportingSummary currentGuyBraceReportingSummary = cPPLMain.CurrentPoleLoadInfo.GetGuyBraceReportingSummary((PPLGuyBrace)childrenOfAnchor);

                            // The ratio is rated strength over maximum applied tension. For
                            // example, 20000 / 5000 gives 4.
                            double currentGuyTensileRatio = currentGuyBraceReportingSummary.cRatedTensileStrengthLbs / currentGuyBraceReportingSummary.cMaxTensionApplied;

                            // NaN marks that no ratio has been seen yet, so the first guy seeds
                            // the worst value; after that the smallest ratio is kept. A NaN ratio
                            // after the first never wins, because comparisons with NaN are false.
                            if (double.IsNaN(cWorstGuyTensileRatio))
                            {
                                cWorstGuyTensileRatio = currentGuyTensileRatio;
                            }

                            if (currentGuyTensileRatio < cWorstGuyTensileRatio)
                            {
                                cWorstGuyTensileRatio = currentGuyTensileRatio;
                            }
                        }
                    }
                }
            }

            // Above 100 or infinite (zero tension) shows dashes. A ratio that is still NaN leaves
            // "N/A".
            if (cWorstGuyTensileRatio > 100 || Double.IsInfinity(cWorstGuyTensileRatio))
            {
                guyTensileRatioString = " - - ";
            }
            else if (!Double.IsNaN(cWorstGuyTensileRatio))
            {
                guyTensileRatioString = cWorstGuyTensileRatio.ToString("0.00");
            }

            row[7].AddParagraph(guyTensileRatioString);
        }

        /// <summary>
        /// This returns null before CreateReport or after Reset.
        /// </summary>
        public override Document GetReport()
        {
            return cDocument;
        }

        /// <summary>
        /// This is a group report, so single-pole display is refused with an exception.
        /// </summary>
        public override void ShowReport(PPLMain pPPLMain, PPLPole pPole)
        {
            throw new NotImplementedException("Report is not REPORT_TYPE.STANDALONE");
        }

        /// <summary>
        /// The references are dropped, so the next CreateReport starts with a fresh document and
        /// table.
        /// </summary>
        public override void Reset()
        {
            cPPLMain = null;
            cDocument = null;
            safetyFactorSumTable = null;
        }
    }
}
