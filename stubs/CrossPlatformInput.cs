// Stand-in for Standard Assets' CrossPlatformInputManager: named axes that the on-screen controls
// (here the host) set and the game reads; an axis never set reads 0.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput {
    public static class CrossPlatformInputManager {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxis(string name) {
            return axes.TryGetValue(name, out float value) ? value : 0f;
        }

        public static void SetAxis(string name, float value) {
            axes[name] = value;
        }

        public static void ClearAxes() {
            axes.Clear();
        }
    }
}
