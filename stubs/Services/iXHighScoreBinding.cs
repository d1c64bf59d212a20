// Plain stand-in for the web high-score service. There is no server behind it, so a request for
// the top scores returns no rows.
using System.Collections;

public class iXHighScoreBinding
{
	public string sResultPostReturn = string.Empty;

	public IEnumerator getActualTOPX(string _szMode)
	{
		sResultPostReturn = string.Empty;
		yield break;
	}
}
