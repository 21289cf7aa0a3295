// Stand-in for the Sitecore Rocks plug-in start-up: runs each [ExtensibilityInitialization] method and collects each [Command] class.
using System;
using System.Collections.Generic;
using System.Reflection;
using Sitecore.Rocks.Commands;

namespace Sitecore.Rocks.Extensibility
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExtensibilityInitializationAttribute : Attribute
    {
        public string Init { get; set; }
    }

    public static class PlugInManager
    {
        public static List<ICommand> Commands { get; } = new List<ICommand>();

        public static void Load(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes())
            {
                var initialization = type.GetCustomAttribute<ExtensibilityInitializationAttribute>();
                if (initialization != null)
                {
                    type.GetMethod(initialization.Init, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
                }

                if (type.GetCustomAttribute<CommandAttribute>() != null && typeof(ICommand).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    Commands.Add((ICommand)Activator.CreateInstance(type));
                }
            }
        }
    }
}
