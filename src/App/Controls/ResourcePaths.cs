/*
 * Joins the application's startup folder with two fixed StringTable names to form the
 * virtual-device folder.
 */
using App.Text;
using System.IO;
using System.Windows.Forms;

namespace App.Controls {
    static class ResourcePaths {
        public static string GetVirtualDeviceDirectory() {
            return Path.Combine(Application.StartupPath, StringTable.GetString511(), StringTable.GetString512());
        }
    }
}
