// Stand-in for NGUI's UIAtlas: the sprite sheet sprites are named in (UI toolkit stand-in).
public class UIAtlas : UnityEngine.MonoBehaviour {
}
