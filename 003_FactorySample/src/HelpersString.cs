using UnityEngine;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

public static class HelpersString
{
	static public string RemoveCharacters(this string str, string characters)
	{
		char[] charsSrc = characters.ToCharArray();
		
		string ret = str;

		int pos;
		// Each pass removes the first remaining match, so "a-b-c" with "-" takes two passes to
		// give "abc"; an empty set ends at once.
		while((pos = ret.IndexOfAny(charsSrc)) != -1)
		{
			ret = ret.Remove(pos, 1);
		}

		return ret;
	}
	
	static public string RemoveCharacters(this string str, char character)
	{
		return RemoveCharacters(str, character.ToString());
	}

	static public string RemoveTrailingCharacters(this string str, string characters)
	{
		string ret = str;
		
		// Only the end is trimmed and the loop stops on an empty string, so "ab\n\n" gives "ab"
		// while inner newlines stay.
		while(ret.Length > 0 && characters.IndexOf(ret[ret.Length - 1]) != -1)
			ret = ret.Remove(ret.Length - 1, 1);
		
		return ret;
	}

	static public string RemoveTrailingCharacters(this string str, char character)
	{
		return RemoveTrailingCharacters(str, character.ToString());
	}
	
	static public string RemoveTrailingLines(this string str)
	{
		return RemoveTrailingCharacters(str, '\n');
	}
	
	static public string RemoveLineFeeds(this string str)
	{
		return RemoveCharacters(str, "\n\r");
	}	
		
	static public string RemoveDiacritics(this string str) {    
		// FormD splits an accented letter into its base plus combining marks, which the loop
		// drops, so "é" becomes "e".
		string normalized = str.Normalize(NormalizationForm.FormD);
		StringBuilder sb = new StringBuilder();
	
		for (int i = 0; i < normalized.Length; i++) {
			char c = normalized[i];
			if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
				sb.Append(c);
		}
	
		return sb.ToString();
	}

	public static string regExCharacters = "\\${}&`'+_.^[]*+?,():!<>=|#";

	public static string specialCharacters = "\\${}&`'+_.^[]*+?,():!<>=|#\"'~/;!";
	public static string GetStringWoSpecCharsAndDiacritics(string str)
	{
		str =  str.ToLower();
		str = RemoveCharacters(str, specialCharacters);
		str = RemoveDiacritics(str);
		return str;
	}
	
	public static string Crop(this string str, int maxLength, int minLengthEnd /* set to 0 if you doesn't want to keep the end */)
	{
		if(str == null) return null;
		
		if(str.Length <= maxLength) return str;
		
		// Without a kept end the result is maxLength - 3 characters plus "...", so maxLength must
		// be at least 3 here.
		if(minLengthEnd < 1)
		{
			return str.Substring(0, maxLength - 3) + "...";
		}
		
		// This keeps the head length maxLength - minLengthEnd - 3 from going negative.
		if(minLengthEnd > maxLength - 3) throw new System.Exception("Invalid parameter minLengthEnd : " + minLengthEnd);
		
		// For a 15-character "abcdefghijklmno", maxLength 10 and minLengthEnd 3 give "abcd" +
		// "..." + "mno", exactly 10 characters.
		return str.Substring(0, maxLength - minLengthEnd - 3) + "..." + str.Substring(str.Length - minLengthEnd, minLengthEnd);
	}
	
	public static string GetFilename(string pathname)
	{
		int position = pathname.LastIndexOf("/");
		return (position == -1 ? pathname : pathname.Substring(position + 1));
	}
	
	public static string GetFileExtension(string pathname)
	{
		int position = pathname.LastIndexOf(".");
		// A dot before the last slash belongs to a directory, so "a.b/c" gives "" while
		// "d/f.tar.gz" gives "gz".
		return (position == -1 || position < pathname.LastIndexOf("/") ? string.Empty : pathname.Substring(position + 1));
	}
	
	public static string GetFilenameWithoutExtension(string pathname)
	{
		string filename = GetFilename(pathname);
		
		// Works on the filename only and cuts the last dot, so "d.x/f.tar.gz" gives "f.tar".
		int position = filename.LastIndexOf(".");
		return (position == -1 ? filename : filename.Substring(0, position));
	}

	public static string GetPath(string pathname)
	{
		int position = pathname.LastIndexOf("/");
		// "a/b/c.txt" gives "a/b"; a bare name gives an empty string.
		return (position == -1 ? string.Empty : pathname.Substring(0, position));
	}
	
	public static string localURLPrefix = "file://";
	
	public static bool IsALocalUrl(string url)
	{
		return (url.IndexOf(localURLPrefix) == 0);
	}
	
	public static string Pathname2Url(string pathname)
	{
		return localURLPrefix + pathname;
	}
	
	public static string Url2Pathname(string url)
	{
		if(!IsALocalUrl(url))
			throw new System.Exception("Url " + url + " is not a local url !");

		return url.Substring(localURLPrefix.Length);
	}
	
	public static string ConvertUrl2WWWUrl(string url)
	{
		return url;
	}
}
