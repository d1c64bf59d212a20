using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;

public class HighscoreTools
{
	// Use this for initialization
	public HighscoreTools()
	{
	
	}
	
	// From a string, return the md5 equivalent
	public static string Md5Sum(string strToEncrypt)
	{
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);
		
		// hash bytes
		System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
		
		// Convert the hashed bytes to a string (base 16)
		string hashString = "";
		for (int i = 0; i < hashBytes.Length; i++)
		{
			// Each byte becomes two lowercase hex digits, e.g. 10 becomes "0a". 16 bytes give 32
			// characters.
			hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
		return hashString.PadLeft (32, '0');
	}
	
	// This function will take the data downloaded from the server and put it in a easy to use structure
	public static List<Score> getDataScoreTransform(string data, int nbcolumn)
	{
		// Columns 0 to 4 are read, so nbcolumn must be at least 5, and zero divides by zero. A
		// trailing partial row is dropped, e.g. 11 fields over 5 columns give 2 rows.
		string[] datatab = data.Split(';');
		int nbLine = datatab.Length/nbcolumn;
		
		List<Score> highscore = new List<Score>();
		
		for(int i =0; i < nbLine;++i)
		{
			Score temp;
			// int.Parse throws on a non-numeric position or score.
			temp.position = int.Parse(datatab[0+i*nbcolumn]);
			temp.pseudoname = datatab[1+i*nbcolumn];
			temp.score = int.Parse(datatab[2+i*nbcolumn]);
			temp.date = datatab[3+i*nbcolumn];
			temp.mode = datatab[4+i*nbcolumn];
			highscore.Add(temp);
		}

		return(highscore);
	}
}
