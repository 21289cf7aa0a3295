/*
 * Serializable holder for project-level values: source and target project names and paths,
 * generated file path and base namespace.
 */
using System;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration.Models
{
    [Serializable]
    public class ProjectHeader
    {
        public string TDSProjectName { get; set; }
        public string TDSProjectPath { get; set; }
        public string TargetProjectName { get; set; }
        public string TargetProjectPath { get; set; }
        public string GeneratedFilePath { get; set; }
        public string BaseNamespace { get; set; }
    }
}
