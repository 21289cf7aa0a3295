using System;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using SyreVan.Library.LicenseManager;
using Microsoft.Win32;
using System.IO;

namespace SollaRo.SitecoreCommon.Data.Parser
{
	/// <summary>
	/// Provides a lookup of the license key info provided in the registry for this product.
	/// </summary>
	class LicenseKeyProvider : ILicenseKeyProvider
	{
		/// <summary>
		/// The registry key name for sorring information about our software.  This is where the license key info will be stored
		/// </summary>
		internal const string VendorKeyName = "SollaRo";
		/// <summary>
		/// The registry path for our software on 64bit machine.
		/// </summary>
		internal const string Wow64VendorKeyPath = @"Wow6432Node\SollaRo";
		/// <summary>
		/// The pard path to registury that contains installed software.
		/// </summary>
		internal const string SoftwareKeyName = @"SOFTWARE";
		/// <summary>
		/// The registry key that stores the name of the registered user
		/// </summary>
		internal const string OwnerValueName = "Owner";
		/// <summary>
		/// The registry key that stores the license key
		/// </summary>
		internal const string KeyValueName = "Key";
		/// <summary>
		/// The windows environment variable name for the name of the registered user.
		/// </summary>
		internal const string TdsOwnerVariable = "TDS_Owner";
		/// <summary>
		/// The windows environment variable name for the license key.
		/// </summary>
		internal const string TdsKeyVariable = "TDS_Key";

		/// <summary>
		/// Creates a new license key provider.
		/// </summary>
		public LicenseKeyProvider()
		{
		}



		/// <summary>
		/// Gets the name of the product from the product assembly attribute.
		/// </summary>
		/// <returns></returns>
		public string GetProductName()
		{
			var name = "";
			var attrs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof (SyreVanProductAttribute), false);
			var productAttr = attrs[0] as SyreVanProductAttribute;
			if (productAttr != null)
			{
				name = productAttr.ProductName;
			}

			return name;
		}


		/// <summary>
		/// Provides a copy of the user info for this license.
		/// </summary>
		/// <returns>A clone of the license info OR NULL if not found.</returns>
		public LicenseKeyInfo GetLicenseKeyInfo()
		{
			string regRoot = GetProductName();
			// find it
			LicenseKeyInfo info = null;
			using (RegistryKey rkey = GetRegRoot(regRoot, false))
			{
				if (rkey != null)
				{
					info = new LicenseKeyInfo();
					info.Key = (string) rkey.GetValue(KeyValueName);
					info.Owner = (string) rkey.GetValue(OwnerValueName);
				}
			}
			if (info == null)
			{
				try
				{
					// this is a kind of hack so we don't have to know our own install path just to match one dir level higher
					var assemblyFile = new FileInfo(Assembly.GetExecutingAssembly().Location);
					string myDir = assemblyFile.Directory.FullName;
					string licenseFile = myDir + "\\..\\license.xml";
					if (!File.Exists(licenseFile))
					{
						// maybe we can find it in the same folder 
						licenseFile = myDir + @"\license.xml";
					}

					if (File.Exists(licenseFile))
					{
						XDocument xdoc;
						using (XmlReader reader = XmlReader.Create(licenseFile, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
						{
							xdoc = XDocument.Load(reader);
						}
						XAttribute ownerAttr = xdoc.Root.Attribute(OwnerValueName);
						XAttribute keyAttr = xdoc.Root.Attribute(KeyValueName);
						if (ownerAttr != null && keyAttr != null)
						{
							info = new LicenseKeyInfo();
							info.Owner = ownerAttr.Value;
							info.Key = keyAttr.Value;
						}
					}
					else
					{
						// We don't have a registry or a license file, so try getting it from the environment variables
						var env = new {Owner = Environment.GetEnvironmentVariable(TdsOwnerVariable), Key = Environment.GetEnvironmentVariable(TdsKeyVariable)};

						// if we have an environment key and owner
						if (!string.IsNullOrEmpty(env.Key) && !string.IsNullOrEmpty(env.Owner))
						{
							// Get the license key info from the environment variables.
							info = new LicenseKeyInfo {Key = env.Key, Owner = env.Owner};
						}
						else
						{
							return null;
						}
					}
				}
				catch
				{
					// not going to worry about it
					info = null;
				}
			}


			return info ?? new LicenseKeyInfo();
		}

		/// <summary>
		/// Gets the registry folder that we store our license key in or null if not there.
		/// </summary>
		private static RegistryKey GetRegRoot(string regRoot, bool writeKey)
		{
			try
			{
				RegistryKey rKeyRoot = null;
				// this is our actual reg root
				using (RegistryKey rKeyMain = Registry.LocalMachine.OpenSubKey(SoftwareKeyName, writeKey))
				{
					// try to find our 32bit reg location
					string hedgehogKeyPath = VendorKeyName;
					if (IntPtr.Size == 8)
					{
						// try the 64bit reg location
						hedgehogKeyPath = Wow64VendorKeyPath;
					}

					RegistryKey hhRoot = rKeyMain.OpenSubKey(hedgehogKeyPath, writeKey);
					if (hhRoot == null)
					{
						hhRoot = rKeyMain.CreateSubKey(hedgehogKeyPath);
					}

					using (hhRoot)
					{
						// now see if the product has an entry , if create is on , then create
						rKeyRoot = hhRoot.OpenSubKey(regRoot, writeKey);
						if (rKeyRoot == null)
						{
							// didn't find it but we want one
							if (writeKey)
							{
								rKeyRoot = hhRoot.CreateSubKey(regRoot);
							}
						}
					}
				}
				return rKeyRoot;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
