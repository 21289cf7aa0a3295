/*
 * Holds the outcome of one validator run: which validator ran, the problems it reported and how
 * long it took. The validator is fixed at construction, while the problem list and elapsed time
 * are assigned afterwards through their setters.
 */
using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis
{
    internal class ValidationResult
    {
        internal ValidatorInfo CurrentValidator;
        public ValidatorInfo Validator
        {
            get { return CurrentValidator; }
            private set { CurrentValidator = value; }
        }
        
        /// <summary>
        /// Stays null until a caller assigns a list, so readers must not assume an empty list.
        /// </summary>
        internal List<Problem> ProblemList;
        public List<Problem> Problems
        {
            get { return ProblemList; }
            set { ProblemList = value; }
        }
        
        internal TimeSpan Elapsed;
        public TimeSpan ElapsedTime
        {
            get { return Elapsed; }
            set { Elapsed = value; }
        }
        
        public ValidationResult(ValidatorInfo validator) {
            CurrentValidator = validator;
        }
    }
}
