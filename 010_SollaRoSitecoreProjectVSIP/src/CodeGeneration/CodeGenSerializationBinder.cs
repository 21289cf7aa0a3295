using System;
using System.Collections.Generic;
using System.Linq;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreCommon.Data.Roles;
using SollaRo.SitecoreProject.VSIP.CodeGeneration.Models;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.Win32;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
    using System.Runtime.Serialization;

    internal partial class CodeGenDataSource
    {
        internal class CodeGenSerializationBinder : SerializationBinder
        {
            private Dictionary<string, Type> _internalTypeCache = new Dictionary<string, Type>();
            public override Type BindToType(string assemblyName, string typeName)
            {
                try
                {
                    if (assemblyName.Contains("SollaRo.SitecoreProject"))
                    {
                        if (_internalTypeCache.ContainsKey(typeName))
                        {
                            return _internalTypeCache[typeName];
                        }
                        else
                        {
                            var type = Type.GetType(typeName);
                            _internalTypeCache[typeName] = type;
                            return type;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow("Warning: Code Generaion can't bind type {0}. Reason is {1}", typeName, ex.Message);
                    return null;
                }

                return null;
            }
        }
    }
}
