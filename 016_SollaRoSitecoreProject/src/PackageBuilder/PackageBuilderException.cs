/*
 * Exception that carries a process exit code. Program.Main catches it and ends the process with
 * ExitCode instead of the generic exit code 1.
 */
namespace SollaRo.SitecoreProject.PackageBuilder
{
    using System;

    internal class PackageBuilderException : Exception
    {
        public PackageBuilderException(int exitCode)
        {
            ExitCode = exitCode;
        }

        public PackageBuilderException(string message, int exitCode)
            : base(message)
        {
            ExitCode = exitCode;
        }

        protected PackageBuilderException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context,
            int exitCode)
            : base(info, context)
        {
            ExitCode = exitCode;
        }

        public PackageBuilderException(string message, Exception innerException, int exitCode)
            : base(message, innerException)
        {
            ExitCode = exitCode;
        }

        /// <summary>
        /// Used when the assembly folder or an assembly file can't be found or loaded. Main passes
        /// this value to Environment.Exit.
        /// </summary>
        public const int EXIT_CODE_CANT_FIND_DLLS = 101;

        public int ExitCode { get; set; }
    }
}
