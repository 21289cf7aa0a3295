/*
 * Loads a serialized role from a string without using disk, by calling Sitecore's role serializer
 * and security serialization manager through reflection. The constructor resolves both services
 * once through Sitecore's dependency-injection service locator and caches the methods it needs.
 * LoadRole then makes only two reflected calls: it parses the text into role data, then pastes
 * that data into Sitecore.
 */
using SollaRo.SitecoreProject.WebDeployClient.Contracts;
using System;
using System.IO;
using System.Reflection;
using Sitecore.Data.Items;

namespace SollaRo.SitecoreProject.WebDeployClient.Services
{
    internal class InMemoryRoleSerialization : IRoleSerialization
    {
        private object _roleSerializer;
        private MethodInfo _readMethod;
        private object _baseSecuritySerializationManager;
        private MethodInfo _pasteSyncRoleMethod;
        private Type _roleReferenceType;
        private MethodInfo _roleDataPropertyGetMethod;

        public InMemoryRoleSerialization()
        {
            // Types are looked up by name in the assembly that defines Item. Assembly.GetType
            // returns null for a missing name, so construction fails with an exception if any
            // lookup misses.
            var roleSerializerType = GetRoleSerializerType();
            _roleSerializer = GetService(roleSerializerType);
            var baseSecuritySerializationManagerType = GetBaseSecuritySerializationManager();
            _readMethod = roleSerializerType.GetMethod("Read");
            _baseSecuritySerializationManager = GetService(baseSecuritySerializationManagerType);
            // PasteSyncRole is non-public, so it needs the NonPublic and Instance binding flags.
            // It is looked up on the runtime type of the resolved manager.
            _pasteSyncRoleMethod = _baseSecuritySerializationManager.GetType()
                .GetMethod("PasteSyncRole", BindingFlags.NonPublic | BindingFlags.Instance);
            _roleReferenceType = GetRoleReferenceType();
            _roleDataPropertyGetMethod = _roleReferenceType.GetProperty("RoleData").GetGetMethod();
        }

        public void LoadRole(string roleText)
        {

            using (var rdr = new StringReader(roleText))
            {
                // Read consumes the TextReader and returns a role data object, which is passed
                // unchanged as the single argument to PasteSyncRole.
                var roleData = _readMethod.Invoke(_roleSerializer, new object[] {rdr});
                _pasteSyncRoleMethod.Invoke(_baseSecuritySerializationManager, new[] {roleData});
            }
        }

        private Type GetRoleSerializerType()
        {
            var ass = typeof(Item).Assembly;
            var iroleDataType = ass.GetType("Sitecore.Abstractions.Serialization.IRoleData");

            // Closes the open generic serializer type over IRoleData, giving the concrete service
            // type to request.
            return ass.GetType("Sitecore.Abstractions.Serialization.BaseSerializer`1")
                .MakeGenericType(iroleDataType);
        }

        private Type GetRoleReferenceType()
        {
            var ass = typeof(Item).Assembly;
            return ass.GetType("Sitecore.Security.Serialization.RoleReference");
        }

        private Type GetBaseSecuritySerializationManager()
        {
            var ass = typeof(Item).Assembly;
            var iroleDataType = ass.GetType("Sitecore.Abstractions.Serialization.IRoleData");
            return ass.GetType("Sitecore.Abstractions.Serialization.BaseSecuritySerializationManager`1")
                .MakeGenericType(iroleDataType);
        }


        private object GetService(Type serviceType)
        {
            var serviceLocatorType = typeof(Item).Assembly.GetType("Sitecore.DependencyInjection.ServiceLocator");

            if (serviceLocatorType == null)
            {
                throw new Exception("TDS can't locate Sitecore.DependencyInjection.ServiceLocator type");
            }

            // The locator method is generic, so it is closed over the requested type and then
            // invoked statically with no arguments.
            var getRequiredService = serviceLocatorType.GetMethod("GetRequiredResetableService", BindingFlags.Static | BindingFlags.Public);

            if (getRequiredService == null)
            {
                throw new Exception("TDS cant locate GetRequiredResetableService on ServiceLocator");
            }
            var resettableService =
                    getRequiredService
                        .MakeGenericMethod(serviceType)
                        .Invoke(null, null);

            if (resettableService == null)
            {
                throw new Exception("TDS Can't locate the ISerializationService");
            }
           
            // The locator returns a resettable wrapper rather than the service itself. Its Value
            // property is read through reflection to get the instance.
            var valueProperty = resettableService.GetType().GetProperty("Value");
            if (valueProperty == null)
                throw new Exception("Can't locate the Value property on the ResettableService provider");

            var getMethod = valueProperty.GetGetMethod();
            return getMethod.Invoke(resettableService, null);
        }
    }
}
