// Stand-in for UnityEngine.Camera (Unity engine, not available here): it renders nothing. Camera.main is the
// first enabled camera tagged "MainCamera".
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
    }
}
