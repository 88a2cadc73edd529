// One leaderboard row as the server sends it.
public struct LeaderboardEntry {
	public int position;
	public string username;
	public int score;
	public string imgURL;
	public string fb_id;
}
