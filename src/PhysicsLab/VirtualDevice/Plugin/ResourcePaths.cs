using App.Text;
using System;
using System.IO;

namespace App.Controls {
    static class ResourcePaths {
        public static string GetVirtualDeviceDirectory() {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringTable.GetString511(), StringTable.GetString512());
        }
    }
}
