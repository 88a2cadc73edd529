// Stand-in for NGUI's UIRoot: marks the top of a UI hierarchy (UI toolkit stand-in).
public class UIRoot : UnityEngine.MonoBehaviour {
}
