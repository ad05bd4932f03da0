// Stand-in for the Beautify image effect (namespace BeautifyEffect; not available here): it keeps the colour
// grading settings that scripts set and renders nothing. instance is the Beautify effect in the scene (on the
// camera), null while there is none.
using UnityEngine;

namespace BeautifyEffect
{
    public class Beautify : MonoBehaviour
    {
        public static Beautify instance => FindObjectOfType<Beautify>();

        public Texture2D lutTexture;
    }

    public class BeautifyProfile : ScriptableObject { }
}
