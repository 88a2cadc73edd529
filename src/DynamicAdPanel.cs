/*
 * Downloads a PNG for the chosen panel slot and sets it as the main texture of this object's
 * material. This happens once at Start and again on each Refresh call.
 */
using UnityEngine;
using System.Collections;

/*
 * Requests & updates the panel texture from an external one 
 */
public class DynamicAdPanel : MonoBehaviour {

	public enum PanelType {
		PanelA,
		PanelB,
		PanelC
	}

	private const string URL_PANEL_A = "http://panels.example/panela.png";
	private const string URL_PANEL_B = "http://panels.example/panelb.png";
	private const string URL_PANEL_C = "http://panels.example/panelc.png";

	public PanelType panelType;

	void Start() {
		Refresh();
	}

	public void Refresh() {
		StartCoroutine(_Refresh());
	}

	public IEnumerator _Refresh() {
		WWW www;
		
		switch(this.panelType) {
		case PanelType.PanelA :
			www = new WWW(URL_PANEL_A);
			break;
		case PanelType.PanelB :
			www = new WWW(URL_PANEL_B);
			break;
		case PanelType.PanelC :
			www = new WWW(URL_PANEL_C);
			break;
		// Any value outside the three enum members falls back to the panel C address.
		default :
			www = new WWW(URL_PANEL_C);
			break;
		}
		
		yield return www;

		// On an error or an unfinished request the coroutine ends and the current texture stays.
		if (www.error != null) {
			yield break;
		}

		if (!www.isDone) {
			yield break;
		}

		try {
			this.renderer.material.mainTexture = www.texture;
		}catch {
			
		}

	}

}
