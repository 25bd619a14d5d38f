// Stand-in for the host framework's named UI threads (RALMETEC.Frame.Utils.MultiUI.MultDispaterHelper):
// each model name gets its own STA thread with a running dispatcher, so its windows live apart from
// the main window's thread.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace RALMETEC.Frame.Utils.MultiUI
{
    public static class MultDispaterHelper
    {
        private static readonly Dictionary<string, Dispatcher> dispatchers = new Dictionary<string, Dispatcher>();

        /// <summary>Runs the action on the model's UI thread, starting that thread the first time.</summary>
        public static Task InvokeByModelName(string modelName, Action action)
        {
            return GetDispatcher(modelName).InvokeAsync(action).Task;
        }

        private static Dispatcher GetDispatcher(string modelName)
        {
            lock (dispatchers)
            {
                if (!dispatchers.TryGetValue(modelName, out var dispatcher))
                {
                    var ready = new ManualResetEventSlim();
                    var thread = new Thread(() =>
                    {
                        dispatcher = Dispatcher.CurrentDispatcher;
                        ready.Set();
                        Dispatcher.Run();
                    });
                    thread.Name = modelName;
                    thread.IsBackground = true;
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    ready.Wait();
                    dispatchers[modelName] = dispatcher;
                }
                return dispatcher;
            }
        }
    }
}
