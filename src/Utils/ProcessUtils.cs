using System;
using System.Diagnostics;
using System.Management;

namespace FenreVo.Utils {
    public class ProcessUtils {
        /// <summary>
        /// Kills a process and all of its child processes.
        /// </summary>
        /// <param name="pid">The process ID of the process to kill.</param>
        public static void KillProcessTree(int pid) {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From Win32_Process Where ParentProcessID=" + pid);
            foreach (ManagementObject mo in searcher.Get()) {
                KillProcessTree(Convert.ToInt32(mo["ProcessID"]));
            }
            try {
                Process.GetProcessById(pid).Kill();
            }
            catch (ArgumentException) {
                // Process already exited.
            }
        }
    }
}
