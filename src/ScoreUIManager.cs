using UnityEngine;

/// <summary>
/// The store's score display: the score and the satisfaction (0..100, starting full). The game
/// closes when the satisfaction runs out.
/// </summary>
public class ScoreUIManager : MonoBehaviour {

	// This game's customers by outcome (DialogueSystem and Walker count them)
	public static int happyCount;
	public static int moreHappyCount;
	public static int unhappyCount;
	public static int moreUnhappyCount;

	public UILabel scoreLabel;
	public UILabel satisfactionLabel;
	// An inactive view in the scene, shown when the game closes
	public GameOverScreen gameOverScreen;

	private int _score;
	private int _satisfaction = 100;
	private bool _gameOver;

	public int score {
		get { return _score; }
		set {
			_score = value;
			scoreLabel.text = _score.ToString();
		}
	}

	public int satisfaction {
		get { return _satisfaction; }
		set {
			_satisfaction = Mathf.Clamp(value, 0, 100);
			satisfactionLabel.text = _satisfaction + "%";
		}
	}

	public bool gameOver {
		get { return _gameOver; }
	}

	void Awake() {
		happyCount = moreHappyCount = unhappyCount = moreUnhappyCount = 0;
		score = 0;
		satisfaction = 100;
	}

	public void AddScore(int points) {
		score += points;
	}

	public void SetHappyness(int delta) {
		satisfaction += delta;
		if(_satisfaction == 0)
			CloseGame();
	}

	/// <summary>
	/// Ends this game once: records and syncs the score, drops the save, stops play and shows
	/// the game over view.
	/// </summary>
	public void CloseGame() {
		if(_gameOver)
			return;
		_gameOver = true;

		Registry.bestScore = _score;
		Registry.totalGames++;
		UserDataSync.syncAgent.score = _score;
		UserDataSync.syncAgent.Sync(null);

		StoreManager store = StoreManager.instance;
		store.ClearSavedGame();
		store.userCanTapCustomers = false;
		store.storeLivingObjects.enabled = false;
		CameraPanZoom.allow = false;

		gameOverScreen.Show(_score);
	}
}
