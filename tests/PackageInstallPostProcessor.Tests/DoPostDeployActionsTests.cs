using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Sitecore;
using Sitecore.Configuration;
using Sitecore.Data;
using Sitecore.Install.Framework;
using Sitecore.Update;
using Sitecore.Update.Commands;
using Sitecore.Update.Data.Items;
using Sitecore.Update.Engine;
using Sitecore.Update.Installer;
using Sitecore.Update.Installer.Exceptions;
using Sitecore.Update.Interfaces;
using Xunit;
using static PackageInstallPostProcessor.Tests.PostDeployActionTests;

namespace PackageInstallPostProcessor.Tests
{
    public class DoPostDeployActionsTests
    {
        // the post step string the package builder writes into each update package
        const string PostStep = "SollaRo.SitecoreProject.PackageInstallPostProcessor.DoPostDeployActions,SollaRo.SitecoreProject.PackageInstallPostProcessor.dll";

        class Output : ITaskOutput
        {
            public readonly List<string> Lines = new List<string>();

            public void Info(string message)
            {
                Lines.Add(message);
            }

            public void Alert(string message)
            {
                Lines.Add("ALERT " + message);
            }
        }

        static string Action(string name)
        {
            return "SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn." + name + ", SollaRo.SitecoreProject.PackageInstallPostProcessor";
        }

        static XElement PostDeployAction(string typeName, string order, string parameter = null)
        {
            var element = new XElement("PostDeployAction", new XAttribute("TypeName", typeName), new XAttribute("Order", order));
            if (parameter != null)
            {
                element.Add(new XAttribute("Parameter", parameter));
            }
            return element;
        }

        static Output Install(XDocument deployedItems)
        {
            var temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(temp, "_DEV"));
            deployedItems.Save(Path.Combine(temp, "_DEV", "DeployedItems.xml"));
            var command = new AddFileCommand(new FileSystemDataItem(temp, "_DEV", "DeployedItems.xml")) { CollisionBehavior = CollisionBehavior.AlwaysOverwrite };
            var diff = new DiffInfo(new List<ICommand> { command }) { PostStep = PostStep, Title = "Test" };
            var package = Path.Combine(temp, "Test.update");
            PackageGenerator.GeneratePackage(diff, package);

            var output = new Output();
            try
            {
                new DiffInstaller().InstallPackage(package, output);
            }
            finally
            {
                Directory.Delete(temp, true);
            }
            return output;
        }

        [Fact]
        public void ThePostStepOfAnInstalledPackageRunsItsPostDeployActionsByOrder()
        {
            var home = Factory.GetDatabase("master").GetItem(new ID(HomeId));
            Globals.LinkDatabase.RemoveReferences(home);

            var output = Install(DeployedItems(Item(HomeId),
                PostDeployAction(Action("TriggerSaveEventsForPublishedItems"), "10"),
                PostDeployAction(Action("UpdateLinkDatabaseForDeployedItems"), "2")));

            Assert.Contains(Globals.LinkDatabase.GetReferences(home), l => l.TargetItemID == new ID(AboutId));
            var update = output.Lines.IndexOf("Executing post deploy action '" + Action("UpdateLinkDatabaseForDeployedItems") + "' with parameter ''");
            var save = output.Lines.IndexOf("Executing post deploy action '" + Action("TriggerSaveEventsForPublishedItems") + "' with parameter ''");
            Assert.True(update >= 0 && save > update, string.Join("\n", output.Lines));
            Assert.Contains("Post deploy action '" + Action("TriggerSaveEventsForPublishedItems") + "' complete", output.Lines);
        }

        [Theory]
        [InlineData("SollaRo.Unknown, SollaRo.SitecoreProject.PackageInstallPostProcessor", "Could not create type SollaRo.Unknown, SollaRo.SitecoreProject.PackageInstallPostProcessor")]
        [InlineData("SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn.LoggingPostDeployActionHost, SollaRo.SitecoreProject.PackageInstallPostProcessor",
            "Type SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn.LoggingPostDeployActionHost, SollaRo.SitecoreProject.PackageInstallPostProcessor does not implement IPostDeployAction interface")]
        public void AnActionThatCanNotBeCreatedFailsThePostStep(string typeName, string message)
        {
            var ex = Assert.Throws<PostStepInstallerException>(() => Install(DeployedItems(PostDeployAction(typeName, "1"))));
            Assert.Equal(message, Assert.IsType<InvalidOperationException>(ex.InnerException).Message);
        }
    }
}
