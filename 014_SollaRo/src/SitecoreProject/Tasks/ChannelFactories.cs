using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace SollaRo.SitecoreProject.Tasks
{
    /// <summary>
    /// Channel factory for the connector service at the given address, over a basic HTTP binding
    /// sized for whole items and packages.
    /// </summary>
    public class Connector<T> : ChannelFactory<T>
    {
        public Connector(string name, Uri address)
            : base(CreateBinding(name), new EndpointAddress(address))
        {
        }

        internal static Binding CreateBinding(string name)
        {
            var binding = new BasicHttpBinding
            {
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue
            };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            if (!string.IsNullOrEmpty(name))
            {
                binding.Name = name;
            }

            return binding;
        }
    }

    /// <summary>
    /// Channel factory that takes the binding of its contract from the client endpoints of the given
    /// configuration file, or a basic HTTP binding where the file names none.
    /// </summary>
    public class CustomConfigChannelFactory<T> : ChannelFactory<T>
    {
        public CustomConfigChannelFactory(string configurationPath, Uri address)
            : base(LoadBinding(configurationPath) ?? Connector<T>.CreateBinding(null), new EndpointAddress(address))
        {
        }

        private static Binding LoadBinding(string configurationPath)
        {
#if NETFRAMEWORK
            if (string.IsNullOrEmpty(configurationPath) || !System.IO.File.Exists(configurationPath))
            {
                return null;
            }

            var map = new System.Configuration.ExeConfigurationFileMap { ExeConfigFilename = configurationPath };
            var config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(map, System.Configuration.ConfigurationUserLevel.None);
            var serviceModel = System.ServiceModel.Configuration.ServiceModelSectionGroup.GetSectionGroup(config);
            if (serviceModel == null)
            {
                return null;
            }

            string contractName = ContractDescriptionName();
            foreach (System.ServiceModel.Configuration.ChannelEndpointElement endpoint in serviceModel.Client.Endpoints)
            {
                if (endpoint.Contract != contractName && endpoint.Contract != typeof(T).FullName)
                {
                    continue;
                }

                foreach (var collection in serviceModel.Bindings.BindingCollections)
                {
                    if (collection.BindingName != endpoint.Binding)
                    {
                        continue;
                    }

                    Binding binding = (Binding)Activator.CreateInstance(collection.BindingType);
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
#endif
            return null;
        }

        private static string ContractDescriptionName()
        {
            foreach (Type contract in new[] { typeof(T) }.Concat(typeof(T).GetInterfaces()))
            {
                var attribute = (ServiceContractAttribute)Attribute.GetCustomAttribute(contract, typeof(ServiceContractAttribute), false);
                if (attribute != null && attribute.ConfigurationName != null)
                {
                    return attribute.ConfigurationName;
                }
            }

            return typeof(T).FullName;
        }
    }
}
