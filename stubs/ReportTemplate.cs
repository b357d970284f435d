// Stand-in for O-Calc Pro's own ReportTemplate, the host's base class of every report.
using System.Collections.Generic;
using System.IO;
using MigraDocCore.DocumentObjectModel;
using PPL_Lib;

namespace OCalcProReporting
{
    public abstract class ReportTemplate
    {
        public enum REPORT_TYPE
        {
            GROUP,
            STANDALONE
        }

        public bool Filtered;

        public abstract REPORT_TYPE Type { get; }

        public abstract string Name { get; }

        public abstract string Description { get; }

        public abstract bool IsApplicable(PPLMain pPPLMain, PPLPole pPole);

        public abstract bool IsApplicableForType(PPLMain.POLE_TYPE pType);

        public abstract void CreateReport(PPLMain pPPLMain, List<FileInfo> pSelectedFiles);

        public abstract void AddPole(PPLPole pPole, string pPoleName);

        public abstract Document GetReport();

        public abstract void ShowReport(PPLMain pPPLMain, PPLPole pPole);

        public abstract void Reset();
    }
}
