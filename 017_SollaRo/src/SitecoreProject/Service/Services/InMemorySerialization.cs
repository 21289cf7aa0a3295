/*
 * Serializes and deserializes Sitecore items and roles without files by calling Sitecore's
 * internal serialization services through reflection. The constructor resolves every type, method
 * and service it needs once and keeps them in fields, and the public methods only invoke those
 * handles. The item methods fetch the serialization service from the service locator again on each
 * call. The role methods reuse the role serializer and security manager resolved in the
 * constructor. Role data travels as UTF-8 text through string writers and readers.
 */
using System;
using SollaRo.SitecoreProject.Service.Services.Contracts;
using Sitecore.Data.Items;
using System.Reflection;
using System.IO;
using System.Text;

namespace SollaRo.SitecoreProject.Service.Services
{
    public class InMemorySerialization : ISitecoreSerializer
    {
        /// <summary>
        /// Reflection handles are set only in the constructor and are read by the public methods.
        /// </summary>
        private Type _iSerializationServiceType;
        private MethodInfo _deserializeMethod;
        private MethodInfo _serializeMethod;
        /// <summary>
        /// A boxed SerializationFormat enum value that is passed to every item Serialize and
        /// Deserialize call.
        /// </summary>
        private object _serializationFormat;
        private object _roleSerializer;
        private MethodInfo _readMethod;
        private MethodInfo _writeMethod;
        private object _baseSecuritySerializationManager;
        private MethodInfo _pasteSyncRoleMethod;
        private Type _roleReferenceType;
        private MethodInfo _roleDataPropertyGetMethod;
        /// <summary>
        /// Both the role serializer and the security manager are resolved as generic services
        /// closed over IRoleData.
        /// </summary>
        public InMemorySerialization(string serializationFormat)
        {
            _iSerializationServiceType = GetISerializationServiceType();
            _deserializeMethod = _iSerializationServiceType.GetMethod("Deserialize");
            _serializeMethod = _iSerializationServiceType.GetMethod("Serialize");
            _serializationFormat = GetSerializationFormat(serializationFormat);

            var roleSerializerType = GetRoleSerializerType();
            _roleSerializer = GetService(roleSerializerType);
            var securityManagerType = GetBaseSecuritySerializationManager();
            _readMethod = roleSerializerType.GetMethod("Read");
            _writeMethod = roleSerializerType.GetMethod("Write");
            _baseSecuritySerializationManager = GetService(securityManagerType);
            // The lookup uses the runtime type of the resolved manager, so the concrete class's
            // non-public PasteSyncRole instance method is found.
            _pasteSyncRoleMethod = _baseSecuritySerializationManager.GetType().GetMethod("PasteSyncRole", BindingFlags.Instance | BindingFlags.NonPublic);
            _roleReferenceType = GetRoleReferenceType();
            _roleDataPropertyGetMethod = _roleReferenceType.GetProperty("RoleData").GetGetMethod();
        }

        public bool DeSerializeItem(string sitecoreDatabase, string itemPath, byte[] definition)
        {
            // Resolved again on each call and not cached in a field.
            var service = GetService(_iSerializationServiceType);
            using (var memoryStream = new MemoryStream(definition))
            {
                try
                {
                    // Deserialize receives the stream, the database name and the stored format, in
                    // that order.
                    _deserializeMethod.Invoke(service, new object[]
                    {
                    memoryStream, sitecoreDatabase, _serializationFormat
                    });
                }
                catch (TargetInvocationException ex)
                {
                    throw ex.InnerException;
                }
                // True comes back whenever Deserialize did not throw; the method has no other
                // failure signal.
                return true;
            }
        }
        public byte[] SerializeItem(Item item)
        {
            var service = GetService(_iSerializationServiceType);
            // Serialize is given the item ID, database name and format, and its result is cast to
            // Stream.
            using (var sourceStream = _serializeMethod.Invoke(service, new object[] { item.ID, item.Database.Name, _serializationFormat }) as Stream)
            {
                // The buffer is sized from the stream's Length, so the returned stream must
                // support Length.
                var definition = new byte[sourceStream.Length];
                sourceStream.Read(definition, 0, definition.Length);

                return definition;
            }
        }

        public byte[] SerializeRole(string roleName)
        {
            // A RoleReference is built by name through reflection, and its RoleData property
            // supplies the object that Write serializes.
            var roleReference = Activator.CreateInstance(_roleReferenceType, new object[] { roleName });
            var roleData = _roleDataPropertyGetMethod.Invoke(roleReference, null);
            using (var stringWriter = new StringWriter())
            {
                _writeMethod.Invoke(_roleSerializer, new object[] { roleData, stringWriter });

                // UTF-8 is used here and in DeserializeRole, so the two methods read and write the
                // same text.
                return Encoding.UTF8.GetBytes(stringWriter.ToString());
            }
        }

        public void DeserializeRole(string roleName, byte[] definition)
        {
            using (var stringReader = new StringReader(Encoding.UTF8.GetString(definition)))
            {
                var roleData = _readMethod.Invoke(_roleSerializer, new object[] { stringReader });
                // The parsed role data is the only argument passed to the manager's non-public
                // PasteSyncRole.
                _pasteSyncRoleMethod.Invoke(_baseSecuritySerializationManager, new object[] { roleData });
            }
        }

        private Type GetISerializationServiceType()
        {
            // Every type used here is looked up in the assembly that contains Sitecore's Item
            // type.
            Type type = typeof(Item).Assembly.GetType("Sitecore.Abstractions.Serialization.ISerializationService");
            if (type == null)
            {
                throw new Exception("TDS can't locate Sitecore.Abstractions.Serialization.ISerializationService type");
            }
            return type;
        }

        private Type GetRoleSerializerType()
        {
            var assembly = typeof(Item).Assembly;
            var iRoleDataType = assembly.GetType("Sitecore.Abstractions.Serialization.IRoleData");

            // "`1" is the reflection name of a generic type with one parameter; here it is closed
            // as BaseSerializer<IRoleData>.
            return assembly.GetType("Sitecore.Abstractions.Serialization.BaseSerializer`1").MakeGenericType(iRoleDataType);
        }

        private Type GetRoleReferenceType()
        {
            return typeof(Item).Assembly
                .GetType("Sitecore.Security.Serialization.RoleReference");
        }

        private Type GetBaseSecuritySerializationManager()
        {
            var assembly = typeof(Item).Assembly;
            var iRoleDataType = assembly.GetType("Sitecore.Abstractions.Serialization.IRoleData");

            return assembly.GetType("Sitecore.Abstractions.Serialization.BaseSecuritySerializationManager`1").MakeGenericType(iRoleDataType);
        }

        /// <summary>
        /// Calls the static generic ServiceLocator.GetRequiredResetableService&lt;T&gt;() for the
        /// given type, then reads the Value property of the wrapper it returns. Each step throws if
        /// the member it needs cannot be found.
        /// </summary>
        private object GetService(Type serviceType)
        {
            Type type = typeof(Item).Assembly.GetType("Sitecore.DependencyInjection.ServiceLocator");
            if (type == null)
            {
                throw new Exception("TDS can't locate Sitecore.DependencyInjection.ServiceLocator type");
            }
            var method = type.GetMethod("GetRequiredResetableService", BindingFlags.Static | BindingFlags.Public);
            if (method == null)
            {
                throw new Exception("TDS cant locate GetRequiredResetableService on ServiceLocator");
            }
            object resettableService = method.MakeGenericMethod(serviceType).Invoke(null, null);
            if (resettableService == null)
            {
                throw new Exception("TDS Can't locate the ISerializationService");
            }
            PropertyInfo valueProperty = resettableService.GetType().GetProperty("Value");
            if (valueProperty == null)
            {
                throw new Exception("Can't locate the Value property on the ResettableService provider");
            }
            return valueProperty.GetGetMethod().Invoke(resettableService, null);
        }

        private object GetSerializationFormat(string serializationFormat)
        {
            var type = typeof(Item).Assembly.GetType("Sitecore.Data.Serialization.SerializationFormat");
            if (type == null)
            {
                throw new Exception("Can't find Sitecore.Data.Serialization.SerializationFormat type");
            }
            try
            {
                // The parse ignores case, so "default" matches "Default". A null or unknown name
                // fails to parse and falls back to Default.
                return Enum.Parse(type, serializationFormat, true);
            }
            catch (Exception)
            {
                return Enum.Parse(type, "Default", true);
            }
        }
    }
}
