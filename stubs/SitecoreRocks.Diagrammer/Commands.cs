// Stand-in for the Sitecore Rocks command model: the command base class, the [Command] marker and menu icons.
using System;

namespace Sitecore.Rocks
{
    public class Icon
    {
        public Icon(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }
}

namespace Sitecore.Rocks.Commands
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CommandAttribute : Attribute
    {
    }

    /// <summary>
    /// A menu command; the host creates every class marked [Command], offers it where CanExecute
    /// is true for the current context and calls Execute when it is chosen.
    /// </summary>
    public abstract class CommandBase
    {
        public string Text { get; set; }
        public string Group { get; set; }
        public int SortingValue { get; set; }
        public Icon Icon { get; set; }

        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);
    }
}
