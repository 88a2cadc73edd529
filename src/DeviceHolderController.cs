/*
 * Controls one device button. It stores the Device it stands for and passes it to the
 * DialogueSystem on the "DialogueController" object when clicked. It can grey itself out, scale
 * its icon row to a given width, and fill up to five icon slots with a sprite and background color
 * for each highlight type. SetReference must be called before OnClick can pass a device.
 */
using UnityEngine;

public class DeviceHolderController : MonoBehaviour {
    public GameObject IconContainerRoot;

    private Device deviceReference;
    /// <summary>
    /// These two values bound the width that Resize accepts; anything outside 1000–1850 is clamped.
    /// </summary>
    private float minWidthReference = 1000;
    private float maxWidthReference = 1850;
    private float rightButtonOffset = 213;

    private float maxIconPanelWidth = 720;

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void SetReference(Device d)
    {
        deviceReference = d;
    }

    public void SetDisabled()
    {
        UIButton uiButton = GetComponent<UIButton>();
        // Only the colors change: the disabled color is copied into the normal, hover and pressed
        // states, and the button's enabled state is not touched here.
        uiButton.defaultColor = uiButton.disabledColor;
        uiButton.hover = uiButton.disabledColor;
        uiButton.pressed = uiButton.disabledColor;
    }

    public void OnClick()
    {
        GameObject.Find("DialogueController").GetComponent<DialogueSystem>().OnDeviceSelected(deviceReference);
    }

    /// <summary>
    /// Resizes the buttons for a good fit with the device holder widget
    /// </summary>
    /// <param name="width">Width.</param>
    public void Resize(float width)
    {
        // Worked example: width 1400 gives half 700, minus 213 = 487, ratio 487/720 ≈ 0.676, scale
        // ≈ 0.81. At the limits, the scale is about 0.48 at 1000 and about 1.19 at 1850.
        float clampWidth = Mathf.Clamp(width, minWidthReference, maxWidthReference);

        float middlePanel = clampWidth * 0.5f;
        float rightPanel = middlePanel - rightButtonOffset;
        float ratio = rightPanel / maxIconPanelWidth;
        IconContainerRoot.transform.localScale = new Vector3(ratio * 1.2f, ratio * 1.2f, 1);

        // The widget takes the clamped width, rounded up to whole pixels.
        GetComponent<UIWidget>().width = Mathf.CeilToInt(clampWidth);
    }

    public void SetHighlights(IconTypes[] highlights)
    {
        if (highlights == null)
            return;

        int iconIndex = 0;

        // Slots are named Icon_1 to Icon_5 and the highlights fill the last ones. With n
        // highlights, the first 5 − n slots are hidden; for example, 2 highlights hide Icon_1 to
        // Icon_3 and use Icon_4 and Icon_5 in order.
        for (int j = 5 - highlights.Length; j > 0; j--)
        {
            iconIndex++;
            IconContainerRoot.transform.FindChild(string.Format("Icon_{0}", iconIndex)).gameObject.SetActive(false);
        }

        for (int i = 0; i < highlights.Length; i++)
        {
            iconIndex++;

            GameObject iconRoot = IconContainerRoot.transform.FindChild(string.Format("Icon_{0}", iconIndex)).gameObject;

            UISprite iconBg = iconRoot.GetComponent<UISprite>();
            UISprite iconSprite = iconRoot.transform.FindChild("Sprite").GetComponent<UISprite>();

            switch (highlights[i])
            {
                case IconTypes.QuadCoreCPU:
                    iconSprite.spriteName = "icon_quadCore";
                    iconBg.color = CreateColor(242, 148, 0);
                    break;
                case IconTypes.SuperSensitiveTouch:
                    iconSprite.spriteName = "icon_superSensitive";
                    iconBg.color = CreateColor(0, 146, 210);
                    break;
                case IconTypes.BigSizeScreen:
                    iconSprite.spriteName = "icon_bigScreen";
                    iconBg.color = CreateColor(246, 40, 122);
                    break;
                case IconTypes.BatteryPerformance:
                    iconSprite.spriteName = "icon_batteryPerformance";
                    iconBg.color = CreateColor(242, 148, 0);
                    break;
                case IconTypes.DigitalCompass:
                    iconSprite.spriteName = "icon_compass";
                    iconBg.color = CreateColor(24, 175, 164);
                    break;
                case IconTypes.SophisticatedDesign:
                    iconSprite.spriteName = "icon_design";
                    iconBg.color = CreateColor(24, 175, 164);
                    break;
                case IconTypes.Lightweight:
                    iconSprite.spriteName = "icon_weigh";
                    iconBg.color = CreateColor(0, 80, 157);
                    break;
                case IconTypes.InterchangeableCovers:
                    iconSprite.spriteName = "icon_cover";
                    iconBg.color = CreateColor(86, 142, 212);
                    break;
                case IconTypes.FastInternetConnection:
                    iconSprite.spriteName = "icon_internet";
                    iconBg.color = CreateColor(0, 80, 157);
                    break;
                case IconTypes.APP_MapAndNavigator:
                    iconSprite.spriteName = "icon_navigator";
                    iconBg.color = CreateColor(60, 158, 0);
                    break;
                case IconTypes.APP_NokiaMusic:
                    iconSprite.spriteName = "icon_music";
                    iconBg.color = CreateColor(207, 39, 140);
                    break;
                case IconTypes.APP_Office13:
                    iconSprite.spriteName = "icon_office";
                    iconBg.color = CreateColor(235, 59, 0);
                    break;
                case IconTypes.WirelessCharging:
                    iconSprite.spriteName = "icon_recharge";
                    iconBg.color = CreateColor(150, 190, 12);
                    break;
                case IconTypes.CameraPerformance:
                    iconSprite.spriteName = "icon_front_camera-001";
                    iconBg.color = CreateColor(150, 190, 12);
                    break;
                case IconTypes.FrontalCameraPerformance:
                    iconSprite.spriteName = "icon_front_camera";
                    iconBg.color = CreateColor(60, 158, 0);
                    break;
                case IconTypes.UpdatedSystem:
                    iconSprite.spriteName = "icon_W8";
                    iconBg.color = CreateColor(128, 52, 137);
                    break;
                // None and unlisted types leave the slot's current sprite and color unchanged.
                case IconTypes.None:
                default: break;
            }

        }  
    }

    Color CreateColor(int r, int g, int b)
    {
        // Converts 0–255 channels to Unity's 0–1 range; alpha defaults to 1.
        return new Color((float)r / 255, (float)g / 255, (float)b / 255);
    }

}
