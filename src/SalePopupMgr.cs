/*
 * Lazily created singleton that spawns one sale popup at a time under the UI root and hands it the
 * chosen device.
 */
using UnityEngine;

public class SalePopupMgr : MonoBehaviour
{
	#region Singleton object
	
	private static SalePopupMgr _salesPopupMgrInstance;
	
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static SalePopupMgr instance
	{
		get
		{
			if( _salesPopupMgrInstance == null )
			{
				GameObject go = new GameObject("[SalesPopup]");
				_salesPopupMgrInstance = go.AddComponent<SalePopupMgr>();
			}
			
			return _salesPopupMgrInstance;
		}
	}
	
	#endregion
	
	private static SalePopup _salesPopup;
	
	
	public void Show(int deviceI)
	{
		Audio.manager.PlaySFX("sfx_sales");
		// A popup already open is left unchanged, though the sound still plays; once it is
		// destroyed, Unity's null check lets the next call create another.
		if( _salesPopup == null )
		{
			_salesPopup						= Instantiate(Registry.salesPopup) as SalePopup;
			Transform t						= _salesPopup.transform;
			
			t.parent						= GameObject.Find("UI Root").transform;
			t.localScale					= Vector3.one;
			t.localPosition					= Vector3.zero;
			t.localRotation					= Quaternion.identity;
			
			_salesPopup.SendMessage("SetSale", Registry.devices[deviceI],	SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
}
