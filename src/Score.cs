/// <summary>
/// One row of the web high-score table, as HighscoreTools.getDataScoreTransform reads it.
/// </summary>
public struct Score
{
	public int position;
	public string pseudoname;
	public int score;
	public string date;
	public string mode;
}
