/*
 * Reads an XML analysis settings file into an object: Load creates an empty instance, takes
 * Enabled from the Properties/Enabled element, then builds one ValidatorDefinition per child of
 * the Validators element.
 */
namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Configuration
{
    using System.Collections.Generic;
    using System.Xml.Linq;

    internal class AnalysisConfiguration
    {
        #region Properties

        public string Version { get; set; }

        public bool Enabled { get; set; }

        internal List<ValidatorDefinition> Validators { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Private, so instances come only from Load; the list is created here so ParseValidators
        /// can append to it.
        /// </summary>
        private AnalysisConfiguration()
        {
            this.Validators = new List<ValidatorDefinition>();
        }

        #endregion

        #region Methods

        internal static AnalysisConfiguration Load(string filePath)
        {
            var config = new AnalysisConfiguration();
            var xdoc = XDocument.Load(filePath);
            ParseProperties(config, xdoc.Root);
            ParseValidators(config, xdoc.Root);

            return config;
        }

        private static void ParseProperties(AnalysisConfiguration config, XElement root)
        {
            // bool.Parse accepts "true" or "false" in any letter case, and any other text throws a
            // FormatException.
            config.Enabled = bool.Parse(root.Element("Properties").Element("Enabled").Value);
        }

        private static void ParseValidators(AnalysisConfiguration config, XElement root)
        {
            var validators = root.Element("Validators");
            // Every child element becomes a validator, whatever its name, kept in document order.
            foreach (var validatorElement in validators.Elements())
            {
                var validator = new ValidatorDefinition(validatorElement);
                config.Validators.Add(validator);
            }
        }

        #endregion

    }
}
