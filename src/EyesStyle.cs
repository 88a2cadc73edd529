// One eyes style: a texture per eye colour.
using UnityEngine;

[System.Serializable]
public class EyesStyle {
	public Texture2D[] coloredEyesTextures;
}
