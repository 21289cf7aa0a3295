/*
 * Wraps a GUID in a model and fills in its resolved content path in the background. The
 * constructor stores the GUID first, then queues a thread-pool task that asks the resolver for the
 * path. The result is marshalled back through the application's dispatcher, so bindings see the
 * path property change on the UI thread.
 */
using System;
using SollaRo.Controls.SitecoreGuid.Models;
using SollaRo.Controls.Support;
using SollaRo.Controls.FieldEditor.Contracts;
using System.Threading;
using System.Windows;

namespace SollaRo.Controls.SitecoreGuid.ViewModels
{
    public class SitecoreGuidViewModel : AutoBindingObject
    {
        // Attributes
        private IGuidResolver _guidResolver;

        // Constructor
        public SitecoreGuidViewModel(IGuidResolver guidResolver, Guid guid)
        {
            Model = new SitecoreGuidModel
            {
                GuidValue = guid
            };
            _guidResolver = guidResolver;
            // The lookup is skipped in the designer. If no WPF Application exists when the lookup
            // returns, the path is discarded and stays null.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                ThreadPool.QueueUserWorkItem(ctx =>
                {
                    var guidPath = _guidResolver.GetGuidPath(Model.GuidValue);
                    var app = Application.Current;
                    if (app != null)
                    {
                        app.Dispatcher.Invoke(() =>
                            {
                                Model.SitecorePath = guidPath;
                            }
                        , System.Windows.Threading.DispatcherPriority.Normal);
                    }
                });
            }
        }

        // Public Properties
        public SitecoreGuidModel Model
        {
            get { return GetManagedValue<SitecoreGuidModel>("Model"); }
            set { SetManagedValue("Model", value); }
        }
    }
}
