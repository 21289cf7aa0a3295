using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    /// <summary>
    /// A channel factory whose binding comes from the client endpoint of its contract in the given
    /// configuration file (the package's own .dll.config, since Visual Studio's devenv.exe.config is not
    /// ours to edit), pointed at the given address. Without a matching endpoint it uses a basic HTTP
    /// binding sized for whole items.
    /// </summary>
    public class CustomConfigChannelFactory<T> : ChannelFactory<T>
    {
        public CustomConfigChannelFactory(string configurationPath, Uri address)
            : base(LoadBinding(configurationPath) ?? CreateDefaultBinding(), new EndpointAddress(address))
        {
        }

        internal static Binding CreateDefaultBinding()
        {
            var binding = new BasicHttpBinding
            {
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
            };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            return binding;
        }

        internal static Binding LoadBinding(string configurationPath)
        {
            if (string.IsNullOrEmpty(configurationPath) || !File.Exists(configurationPath))
            {
                return null;
            }
            var map = new ExeConfigurationFileMap { ExeConfigFilename = configurationPath };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            var serviceModel = ServiceModelSectionGroup.GetSectionGroup(config);
            if (serviceModel == null)
            {
                return null;
            }
            var contractNames = GetContractNames();
            foreach (ChannelEndpointElement endpoint in serviceModel.Client.Endpoints)
            {
                if (Array.IndexOf(contractNames, endpoint.Contract) < 0)
                {
                    continue;
                }
                foreach (var collection in serviceModel.Bindings.BindingCollections)
                {
                    if (collection.BindingName != endpoint.Binding)
                    {
                        continue;
                    }
                    var binding = (Binding)Activator.CreateInstance(collection.BindingType);
                    foreach (var element in collection.ConfiguredBindings)
                    {
                        if (element.Name == endpoint.BindingConfiguration)
                        {
                            element.ApplyConfiguration(binding);
                        }
                    }
                    return binding;
                }
            }
            return null;
        }

        private static string[] GetContractNames()
        {
            foreach (var type in new[] { typeof(T) })
            {
                foreach (var contract in new[] { type }.Concat(type.GetInterfaces()))
                {
                    var attribute = (ServiceContractAttribute)Attribute.GetCustomAttribute(contract, typeof(ServiceContractAttribute), false);
                    if (attribute != null && !string.IsNullOrEmpty(attribute.ConfigurationName))
                    {
                        return new[] { attribute.ConfigurationName, contract.FullName };
                    }
                }
            }
            return new[] { typeof(T).FullName };
        }
    }
}
