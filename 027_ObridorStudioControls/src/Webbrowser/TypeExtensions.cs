using System;
using System.Windows.Forms;

namespace Obridor.Studio.Helpers
{
    public static class TypeExtensions
    {
        public static void InvokeIfRequired(this Control control, MethodInvoker action)
        {
            // Invoking on a disposed control or one with no handle throws, so in that case the
            // action is dropped instead.
            if (control.Disposing || control.IsDisposed || !control.IsHandleCreated)
            {
                return;
            }

            if (control.InvokeRequired)
            {
                // Invoke blocks the caller until the UI thread has run the action.
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }

        public static T InvokeIfRequiredReturn<T>(this Control control, Func<T> function)
        {
            // This runs the function without the disposed or handle checks used above.
            if (control.InvokeRequired)
            {
                return (T)control.Invoke(function);
            }

            return function();
        }
    }
}
