/*
 * A view model that asks the window showing it to close, passing the dialog result in the event
 * arguments.
 */
namespace SollaRo.Controls.Common.Contracts
{
    public delegate void CloseWindowEventSourceEventHandler(object sender, CloseWindowEventSourceEventArgs e);

    public interface ICloseWindowEventSource
    {
        event CloseWindowEventSourceEventHandler CloseWindow;
    }
}
