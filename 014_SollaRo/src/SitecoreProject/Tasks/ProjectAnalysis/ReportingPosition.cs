/*
 * Holds the file and the line and column range a validation report points at; numbers left unset
 * stay zero.
 */
namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis
{
    public class ReportingPosition
    {
        #region Constructors

        public ReportingPosition()
        {

        }

        /// <summary>
        /// Only the file is set; the line and column values stay zero until assigned.
        /// </summary>
        public ReportingPosition(string file)
        {
            File = file;
        }

        #endregion Constructors

        #region Properties

        public string File { get; set; }

        public int LineNumber { get; set; }

        public int ColumnNumber { get; set; }

        public int EndLine { get; set; }

        public int EndColumn { get; set; }

        #endregion Properties
    }

}
