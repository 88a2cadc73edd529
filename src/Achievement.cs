using System.Collections;
using UnityEngine;

/// <summary>
/// The achievement unlock pop-up; AchievementMgr starts SetAndShow on a copy of it.
/// </summary>
public class Achievement : MonoBehaviour {

	public UILabel titleLabel;
	public float showTime = 3f;

	public IEnumerator SetAndShow(AchievementsV0 a) {
		titleLabel.text = LocalizationService.GetString("achievement" + a);
		Audio.manager.PlaySFX("sfx_xbox_achieve");
		yield return new WaitForSeconds(showTime);
		Destroy(gameObject);
	}
}
