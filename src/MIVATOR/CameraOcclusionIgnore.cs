using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// Marks an object that CameraOcclusion never makes see-through.
    /// </summary>
    public class CameraOcclusionIgnore : MonoBehaviour
    {
    }
}
