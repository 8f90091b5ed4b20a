// Stand-in for the Anima2D package's sprite mesh: the sprite and the tint, as plain state.
using UnityEngine;

namespace Anima2D {

    public class SpriteMesh : Object {
        public Sprite sprite;
    }

    public class SpriteMeshInstance : MonoBehaviour {
        public SpriteMesh spriteMesh = new SpriteMesh();
        public Color color = Color.white;
    }
}
