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
            using ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From Win32_Process Where ParentProcessID=" + pid);
            using ManagementObjectCollection children = searcher.Get();
            foreach (ManagementObject mo in children) {
                using (mo) {
                    KillProcessTree(Convert.ToInt32(mo["ProcessID"]));
                }
            }
            try {
                using Process process = Process.GetProcessById(pid);
                process.Kill();
            }
            catch (Exception) {
                // Process already exited or access denied.
            }
        }
    }
}
