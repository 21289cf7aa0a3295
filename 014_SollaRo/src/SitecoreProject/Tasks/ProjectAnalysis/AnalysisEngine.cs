/*
 * Runs each rule of a rule set over the project items and the project XML, and builds one report
 * per rule with its problems and the time taken. A factory creates the rule's validator type by
 * reflection and sets its severity, plus its settings for configurable validators. Rules whose
 * validator can't be created are left out of the result. The engine also resolves failed assembly
 * loads from the folder of the executing assembly.
 */
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Rules;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis
{
    internal class AnalysisEngine
    {
        private RuleSet _ruleSet;

        private ValidatorFactory _validatorFactory = new ValidatorFactory();

        static AnalysisEngine()
        {
            // The handler is registered on the whole AppDomain, so it also serves loads that the
            // engine did not cause.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        public AnalysisEngine(RuleSet ruleSet)
        {
            _ruleSet = ruleSet;
        }

        private static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var request = args.Name.Split(',');
            var fileInfo = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            var path = Path.Combine(fileInfo.DirectoryName, request[0] + ".dll");

            if (File.Exists(path))
            {
                return System.Reflection.Assembly.LoadFile(path);
            }

            // None found return null
            return null;

        }

        public List<Report> GetReport(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
        {
            var report = new List<Report>();

            foreach (var rule in _ruleSet.Rules)
            {
                List<Problem> validatorProbs;

                var validator = _validatorFactory.GetValidator(rule);

                if (validator != null)
                {
                    var validatorReport = new Report(validator.ValidatorInfo);

                    // The variable must be definitely assigned before the lambda captures it.
                    validatorProbs = null;
                    // ToList inside the timed lambda makes a lazily yielding Validate do its work
                    // while the stopwatch is running.
                    var time = ExecutionTimer.Time(() => {
                        validatorProbs = validator.Validate(projectItems, scprojDocument).ToList();
                    });

                    validatorReport.Problems = validatorProbs;
                    validatorReport.ExecutionTime = time;

                    report.Add(validatorReport);
                }
            }

            return report;
        }
    }

    internal static class ExecutionTimer
    {
        /// <summary>
        /// If the action throws, the exception propagates and no time is returned.
        /// </summary>
        public static TimeSpan Time(Action action)
        {
            var watch = Stopwatch.StartNew();
            action();
            watch.Stop();
            return watch.Elapsed;
        }
    }

    internal class Report
    {
        public ValidatorInfo Validator { get; private set; }
        public List<Problem> Problems { get; set; }
        public TimeSpan ExecutionTime { get; set; }

        public Report(ValidatorInfo validator)
        {
            this.Validator = validator;
        }
    }

    internal class ValidatorFactory
    {
        public Validator GetValidator(Rule rule)
        {
            Validator validator = null;

            if (rule.Validator != null)
            {
                // CreateInstance needs a public parameterless constructor. A type that isn't a
                // Validator gives null, and GetReport then skips the rule.
                validator = Activator.CreateInstance(rule.Validator) as Validator;

                if (validator != null)
                {
                    validator.Severity = rule.Severity;
                    // Only UserConfigurableValidator instances receive the rule's settings; other
                    // validators get only the severity.
                    if (validator is UserConfigurableValidator)
                    {
                        (validator as UserConfigurableValidator).Settings = rule.Settings;
                    }
                }
            }

            return validator;
        }
    }
}
