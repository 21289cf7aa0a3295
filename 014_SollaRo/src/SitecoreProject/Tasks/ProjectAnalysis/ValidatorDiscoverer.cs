/*
 * Finds validator types by scanning the files beside the executing assembly and caches the
 * resulting ValidatorInfo list for the process. GetValidators loads each candidate file and keeps
 * only assemblies marked with ContainsValidatorsAttribute. It turns each exported Validator
 * subtype that carries a ValidatorAttribute into a ValidatorInfo with its default settings.
 * Validator also calls CreateValidatorInfo directly to describe a single type, and type-load
 * failures are rethrown as ApplicationException with the loader messages attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.IO;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis
{
	public static class ValidatorDiscoverer
	{
		internal static object SyncRoot = new object();
		/// <summary>
		/// Null until a scan completes; after that every caller receives the same list instance.
		/// </summary>
		internal static List<ValidatorInfo> CachedValidators = null;

		/// <summary>
		/// Text fragments looked up at startup; GetAssemblyFiles skips any file whose path contains
		/// one of them.
		/// </summary>
		internal static readonly string[] ExcludedFileNameParts = new[]
		{
			Resources2.StringLookup.Lookup(726),
			Resources2.StringLookup.Lookup(727),
			Resources2.StringLookup.Lookup(728)
		};

		public static List<ValidatorInfo> GetValidators()
		{
			string currentPath = "";

			try
			{
				// The first check avoids taking the lock once the cache is filled; the second
				// check, inside the lock, stops two threads that both saw null from scanning
				// twice.
				if (CachedValidators == null)
				{
					lock (SyncRoot)
					{
						if (CachedValidators == null)
						{
							var validatorList = new List<ValidatorInfo>();
							var fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
							var possibleAssemblies = GetAssemblyFiles(fileInfo.DirectoryName);

							for (int i = 0; i < possibleAssemblies.Count; i++)
							{
								// Recorded so the outer handler can name the file being processed
								// when a type load fails.
								currentPath = possibleAssemblies[i];

								var assembly = SafeLoadAssembly(possibleAssemblies[i]);
								// Every candidate file is loaded into the process, but only
								// assemblies with the marker attribute are searched for validator
								// types.
								if (assembly.GetCustomAttributes(typeof(ContainsValidatorsAttribute), false).Any())
								{
									try
									{
										// Types without a ValidatorAttribute yield null info and
										// are skipped.
										foreach (var type in assembly.GetExportedTypes().Where(t => typeof(Validator).IsAssignableFrom(t)).ToList())
										{
											var info = ValidatorDiscoverer.CreateValidatorInfo(type);
											if (info != null)
											{
												validatorList.Add(info);
											}
										}
									}
									catch (ReflectionTypeLoadException typeLoadException)
									{
										// The exception message and each loader message are
										// collected and rethrown as ApplicationException, which
										// the outer catch below does not handle.
										var builder = new StringBuilder();
										builder.AppendFormat("Classes failed type load exception: {0}", typeLoadException.Message);
										foreach (var loaderException in typeLoadException.LoaderExceptions)
										{
											builder.AppendLine(loaderException.Message);
										}

										throw new ApplicationException(builder.ToString(), typeLoadException);
									}
								}
							}

							// The list is published only after every file has been processed; if
							// any step throws, the cache stays null and the next call scans again.
							CachedValidators = validatorList;
						}
					}
				}
			}
			catch (ReflectionTypeLoadException typeLoadException)
			{
				// Handles type-load failures raised outside the inner try and reports the path
				// being processed when the failure occurred.
				var builder = new StringBuilder();
				builder.AppendFormat("Error while processing path {0}", currentPath);
				if (typeLoadException.LoaderExceptions != null)
				{
					foreach (var loaderException in typeLoadException.LoaderExceptions)
					{
						builder.AppendFormat("- [{0}] {1}", loaderException.GetType().Name, loaderException.Message);
					}
				}

				throw new ApplicationException(builder.ToString(), typeLoadException);
			}

			return CachedValidators;
		}

		internal static ValidatorInfo CreateValidatorInfo(Type type)
		{
			ValidatorInfo info = null;

			// Types that do not derive from Validator return null.
			if (typeof(Validator).IsAssignableFrom(type))
			{
				var attributes = type.GetCustomAttributes(true);
				foreach (var attribute in attributes)
				{
					if (attribute is ValidatorAttribute)
					{
						info = ((ValidatorAttribute)attribute).GetValidatorInfo(type);

						// When several ValidatorAttribute instances apply, including inherited
						// ones, each overwrites info and the last one wins.
						info.DefaultSettings = GetDefaultSettings(type);
					}
				}
			}

			return info;
		}

		private static ValidatorSettings GetDefaultSettings(Type type)
		{
			ValidatorSettings settings = null;

			// The type is instantiated through its parameterless constructor only to ask a
			// UserConfigurableValidator for its defaults; other validators get null settings.
			var validatorInstance = Activator.CreateInstance(type) as Validator;

			if (validatorInstance != null && validatorInstance is UserConfigurableValidator)
			{
				settings = ((UserConfigurableValidator)validatorInstance).GetDefaultSettings();
			}

			return settings;
		}

		private static Assembly SafeLoadAssembly(string path)
		{
			return Assembly.LoadFile(path);
		}

		/// <summary>
		/// Gets the eligible assemblies from the passed in path.
		/// </summary>
		internal static List<string> GetAssemblyFiles(string assemblyPath)
		{
			var assemblyPaths = new List<string>();

			// Lists only the top level of the folder, using a search pattern taken from the string
			// lookup.
			assemblyPaths.AddRange(Directory.GetFiles(assemblyPath, Resources2.StringLookup.Lookup(330)));

			// Each full path is tested with case ignored, so a fragment that matches a folder name
			// excludes every file in that folder.
			assemblyPaths.RemoveAll(p => ExcludedFileNameParts.Any(nameParts => p.IndexOf(nameParts, StringComparison.OrdinalIgnoreCase) >= 0));

			return assemblyPaths;
		}

	}
}
