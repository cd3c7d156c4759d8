/*
 * Holds a download's task and its completion, progress and cancel callbacks; Cancel only logs and
 * calls OnCanceled.
 */
using System;
using System.Threading.Tasks;

namespace FenreVo.Utils {
    public class DownloadInstance {
        public Action<bool>? OnCompleted;
        public Action<double>? OnProgress;
        public Action? OnCanceled;
        public Task<bool> Task;

        public void Cancel() {
            Logger.Log("Canceling download");
            OnCanceled?.Invoke();
        }
    }
}
