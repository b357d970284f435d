// Stand-in for O-Calc Pro's own PPL_Lib, the host's library: only what the report and its host's part call.
// It computes no loads: a pole file carries the analysis results, and the load info reads them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MigraDocCore.DocumentObjectModel;

namespace PPL_Lib
{
    public class PPLElement
    {
        public List<PPLElement> Children = new List<PPLElement>();
        public Dictionary<string, string> cValues = new Dictionary<string, string>();

        public string GetValueAndConvertToString(string pName)
        {
            return cValues[pName];
        }
    }

    public class PPLPole : PPLElement
    {
        public enum STRUCTURE_TYPE
        {
            Tangent,
            Dead_End
        }

        public STRUCTURE_TYPE StructureType { get { return Enum.Parse<STRUCTURE_TYPE>(cValues["StructureType"]); } }
    }

    public class PPLAnchor : PPLElement
    {
    }

    public class PPLGuyBrace : PPLElement
    {
        public class GuyBraceReportingSummary
        {
            public double cRatedTensileStrengthLbs;
            public double cMaxTensionApplied;
        }
    }

    public class PPLGridModel
    {
        public class Attribute
        {
            public enum UNITS_CONVENTION
            {
                IMPERIAL,
                SI
            }

            public static UNITS_CONVENTION UnitsConvention = UNITS_CONVENTION.IMPERIAL;
        }
    }

    public class Moment
    {
        public const double cNewtonMetersPerFootLb = 1.3558179483;
        public double cFootLbs;

        public double cNewtonMeters { get { return cFootLbs * cNewtonMetersPerFootLb; } }
    }

    public class Load
    {
        public double cForceVertical;
    }

    public class PoleLoadInfo
    {
        private PPLPole cPole;

        public PoleLoadInfo(PPLPole pPole)
        {
            cPole = pPole;
        }

        private static double Value(PPLElement pElement, string pName)
        {
            return double.Parse(pElement.GetValueAndConvertToString(pName), CultureInfo.InvariantCulture);
        }

        // In the units convention, as the report shows it.
        public double BendingMomentCapacityAtHeight(double pHeight)
        {
            return Value(cPole, "Moment Capacity") * (PPLGridModel.Attribute.UnitsConvention == PPLGridModel.Attribute.UNITS_CONVENTION.SI ? Moment.cNewtonMetersPerFootLb : 1);
        }

        public Moment GLMoment(bool pOption)
        {
            return new Moment { cFootLbs = Value(cPole, "GL Moment") };
        }

        public double PoleFactorOfSafety(PPLPole pPole)
        {
            return Value(pPole, "Moment Capacity") / Value(pPole, "GL Moment");
        }

        public double VerticalCapacity()
        {
            return Value(cPole, "Vertical Capacity");
        }

        public double BucklingColumnHeight()
        {
            return 0;
        }

        public Load VerticalLoadAtHeight(double pHeight)
        {
            return new Load { cForceVertical = Value(cPole, "Vertical Load") };
        }

        public PPLGuyBrace.GuyBraceReportingSummary GetGuyBraceReportingSummary(PPLGuyBrace pGuyBrace)
        {
            return new PPLGuyBrace.GuyBraceReportingSummary { cRatedTensileStrengthLbs = Value(pGuyBrace, "Rated Tensile Strength"), cMaxTensionApplied = Value(pGuyBrace, "Max Tension") };
        }
    }

    // The host's Capacity Summary view, of which the report reads the guying status.
    public class CapacityReport
    {
        public PoleCapacitySummary poleCapacitySummary1 = new PoleCapacitySummary();
    }

    public class PoleCapacitySummary
    {
        public Label GuyWireStatus = new Label();
    }

    public class Label
    {
        public string Text = string.Empty;
    }

    public class PPLMain
    {
        public enum POLE_TYPE
        {
            WOOD
        }

        public CapacityReport cCapReport = new CapacityReport();
        public PoleLoadInfo CurrentPoleLoadInfo;
        private PPLPole cPole;

        // Reads a pole file, as README.md describes it.
        public PPLPole OpenPole(FileInfo pFile)
        {
            cPole = (PPLPole)Read(XElement.Load(pFile.FullName));
            CurrentPoleLoadInfo = new PoleLoadInfo(cPole);
            cCapReport.poleCapacitySummary1.GuyWireStatus.Text = "Calculating...";
            return cPole;
        }

        private static PPLElement Read(XElement pXml)
        {
            PPLElement element = (PPLElement)Activator.CreateInstance(Type.GetType("PPL_Lib." + pXml.Name.LocalName, true));
            foreach (XAttribute attribute in pXml.Attributes())
            {
                element.cValues[attribute.Name.LocalName.Replace('_', ' ')] = attribute.Value;
            }
            element.Children.AddRange(pXml.Elements().Select(Read));
            return element;
        }

        public void UpdateCapacitySummaryView()
        {
            bool guyed = cPole.Children.OfType<PPLAnchor>().Any(anchor => anchor.Children.OfType<PPLGuyBrace>().Any());
            cCapReport.poleCapacitySummary1.GuyWireStatus.Text = guyed ? "Guyed" : "Unguyed";
        }

        public PPLPole GetPole()
        {
            return cPole;
        }

        public string WrapString(string pText, int pWidth)
        {
            return string.Join("\n", pText.Chunk(pWidth).Select(line => new string(line)));
        }

        public void BuildStandardGroupReportHeader(Document pDocument, string pTitle, string pPoleLine)
        {
            Section section = pDocument.AddSection();
            section.AddParagraph(pTitle).Format.Font.Bold = true;
            section.AddParagraph(pPoleLine);
        }
    }
}
