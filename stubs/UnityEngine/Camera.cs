// Stand-in for UnityEngine.Camera (Unity engine, not available here).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }
}
