/*
 * Decides which types the binary formatter may create while AddBinaryFileReference reads exported
 * templates. A type named from an assembly containing "SollaRo.SitecoreProject" is resolved with
 * Type.GetType. It is accepted only if the resolved type really lives in such an assembly, and
 * then cached by type name. Types from mscorlib are handed back to the formatter's default
 * resolution, and anything else ends the read with a SerializationException.
 */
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
            /// <summary>
            /// Maps a type name to its resolved type; it is filled only after the assembly check
            /// passes, so repeated records skip Type.GetType.
            /// </summary>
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
                            if (type != null && type.Assembly.FullName.Contains("SollaRo.SitecoreProject"))
                            {
                                _internalTypeCache[typeName] = type;
                                return type;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while resolving is logged to the output window, then rethrown as
                    // a SerializationException that carries the original exception.
                    ExtensibilitySupport.WriteMessageToOutputWindow("Warning: Code Generaion can't bind type {0}. Reason is {1}", typeName, ex.Message);
                    throw new SerializationException(string.Format("Type {0} from assembly {1} can't be bound.", typeName, assemblyName), ex);
                }

                // The models also hold the runtime's own types (Guid, string, int?), which bind as they always did.
                if (assemblyName.StartsWith("mscorlib,", StringComparison.Ordinal))
                {
                    // Returning null lets the formatter resolve the type from the assembly and
                    // type names itself.
                    return null;
                }

                // Also reached when the assembly name matched but the type could not be resolved
                // or came from another assembly.
                throw new SerializationException(string.Format("Type {0} from assembly {1} is not allowed.", typeName, assemblyName));
            }
        }
    }
}
