using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;

namespace Landenor.Helpers
{
	public static class File
	{
		/// <summary>
		/// GetFilesRegEx the specified path and searchRegEx.
		/// 
		/// Carefull : this is using hard drive access, avoid using during the game
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="searchRegEx">Search reg ex. example : @"^prefix_\d*.*\.mesh$"; </param>
		static public string[] GetFilesRegEx(string path, string searchRegEx)
    	{
        	const RegexOptions options = RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant;
        	Regex r = new Regex(searchRegEx, options);
        	
        	List<string> retFiles = new List<string>();
        	
			// Searches the top directory only. The pattern is tested against the file name alone,
			// but full paths are returned.
			string[] files = Directory.GetFiles(path, "*");
		
		
	        foreach (var f in files)
	        {
	            if (r.Match(Path.GetFileName(f)).Success)
	            {
	                retFiles.Add(f);
	            }
	        }
	        
        	return retFiles.ToArray();
    	}
		
		/// <summary>
		/// DeleteOldFiles the specified path, searchRegEx and maxDateTime.
		/// 
		/// Carefull : this is using hard drive access, avoid using during the game
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="searchRegEx">Search reg ex.</param>
		/// <param name="maxDateTime">Max date time.</param>
		static public void DeleteOldFiles( string path, string searchRegEx, System.DateTime maxDateTime )
		{
	        foreach (var f in GetFilesRegEx(path, searchRegEx))
	        {
	        	// Only files written strictly before maxDateTime are deleted. CompareTo compares
	        	// ticks and ignores Kind, and GetLastWriteTime is local time, so pass a local
	        	// time.
	        	if(System.IO.File.GetLastWriteTime(f).CompareTo(maxDateTime) < 0)
	            {
		            // A file that cannot be deleted is skipped so the remaining files are still
		            // processed.
		            try 
		            {
		                System.IO.File.Delete(f);
		            }
		            catch (System.Exception) 
		            { 
		            }
	            }
	        }
		}
	}
}
