using UnityEngine;

/// <summary>
/// The end-of-game view: final and best score and this game's customer counters; its buttons
/// start a new game or go back to the main screen.
/// </summary>
public class GameOverScreen : MonoBehaviour {

	public UILabel scoreLabel;
	public UILabel bestScoreLabel;
	public UILabel happyLabel;
	public UILabel moreHappyLabel;
	public UILabel unhappyLabel;
	public UILabel moreUnhappyLabel;

	public void Show(int score) {
		gameObject.SetActive(true);

		scoreLabel.text = score.ToString();
		bestScoreLabel.text = Registry.bestScore.ToString();
		happyLabel.text = ScoreUIManager.happyCount.ToString();
		moreHappyLabel.text = ScoreUIManager.moreHappyCount.ToString();
		unhappyLabel.text = ScoreUIManager.unhappyCount.ToString();
		moreUnhappyLabel.text = ScoreUIManager.moreUnhappyCount.ToString();
	}

	public void NewGame() {
		Audio.manager.PlaySFX("sfx_select");
		SceneLoader.instance.LoadStore();
	}

	public void MainMenu() {
		Audio.manager.PlaySFX("sfx_select");
		SceneLoader.instance.LoadMainScreen();
	}
}
