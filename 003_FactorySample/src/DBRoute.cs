/*
 * Holds one route record: constructor-set fields behind read-only properties, a getType helper
 * mapping server strings to the nested Type enum, per-language comment and teaser dictionaries,
 * and the artworks and medias attached to the route. Unlike DBArtwork it has no parameterless
 * constructor and no serialization attributes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DBRoute
{

	// Constructors :
	
	public DBRoute (uint id, int duration, string space, Type type, string title, string flashMedia, string illustration, string textDesc)
	{
		_id = id;
		_duration = duration;
		_space = space;
		_type = type;
		_title = title;
		_flashMedia = flashMedia;
		_illustration = illustration;
		_textDesc = textDesc;
	}

	// Datas :
	
	protected uint _id;
	protected int _duration;
	protected string _space;
	protected Type _type;
	protected string _title;
	protected string _flashMedia;
	protected string _illustration;
	protected string _textDesc;
	/// <summary>
	/// Public bitmask of what has been loaded for this route, starting at 0.
	/// </summary>
	public uint datasLoadedBitmask;

	public uint id			{ get { return (_id); } }
	public int duration		{ get { return (_duration); } }
	public string space 	{ get { return (_space); } }

	/// <summary>
	/// Cast Out xml string exchanged with server to an element from Type enum.
	/// Choose from list = [ "ARTWORK", "MEDIA" ].
	/// </summary>
	/// <param name="typeStr"></param>
	/// <returns></returns>
	public static Type getType(string typeStr)
	{
		// Only the exact, case-sensitive strings "ARTWORK" and "MEDIA" are accepted; anything
		// else, null included, throws.
		if (typeStr == "ARTWORK")
			return (Type.ARTWORK);
		if (typeStr == "MEDIA")
			return (Type.MEDIA);
		throw (new Exception("Unknown Route type value !"));
	}
	public Type type		{ get { return (_type); } }

	public string title 	{ get { return (_title); } }
	public string flashMedia 		{ get { return (_flashMedia); } }
	public string illustration 		{ get { return (_illustration); } }
	public string textDesc 			{ get { return (_textDesc); } }
	public Texture2D illustrationTexture;


	///
	/// Imbricated classes :
	/// 
	public enum Type
	{
		ARTWORK,
		MEDIA,
	}

	//Lists and references :

	public Dictionary<string, string> beginCommentByLanguage = new Dictionary<string, string>();
	public Dictionary<string, string> endCommentByLanguage = new Dictionary<string, string>();
	public Dictionary<string, string> teaserByLanguage = new Dictionary<string, string>();
	public Dictionary<string, string> titleAudioDescByLanguage = new Dictionary<string, string>();

	/// <summary>
	/// Both lists start empty and are public, so every caller adds to and reads from the same
	/// instances.
	/// </summary>
	public List<DBArtwork> artworks = new List<DBArtwork>();
	public List<DBArtwork.Media> medias = new List<DBArtwork.Media>();

}
