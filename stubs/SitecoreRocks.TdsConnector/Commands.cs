// Stand-in for the Sitecore Rocks command model: the commands its menus show and the attribute that makes a class one.
using System;
using System.Collections.Generic;
using Sitecore.Rocks.Data;

namespace Sitecore.Rocks.Commands
{
    public interface ICommand
    {
        string Text { get; }

        Icon Icon { get; }

        bool CanExecute(object parameter);

        void Execute(object parameter);

        IEnumerable<ICommand> GetSubmenuCommands(object parameter);
    }

    public abstract class CommandBase : ICommand
    {
        public string Text { get; set; }

        public string Group { get; set; }

        public int SortingValue { get; set; }

        public Icon Icon { get; set; }

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        public virtual IEnumerable<ICommand> GetSubmenuCommands(object parameter)
        {
            return new ICommand[0];
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CommandAttribute : Attribute
    {
    }
}
