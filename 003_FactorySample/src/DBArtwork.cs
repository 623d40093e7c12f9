/*
 * Holds one artwork record and its media as plain data. The underscore fields are what XML
 * deserialization fills, and the empty constructor is there for XmlSerializer. The read-only
 * properties only expose those fields; XmlSerializer skips get-only properties, so they are not
 * written as separate XML members. Members marked XmlIgnore (textures, load bitmask, media
 * dictionary) stay out of the XML and are filled at runtime. A chaptered Media keeps its Chapter
 * entries keyed by order, and static helpers turn server strings into Media.Type and
 * Media.VisitType.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using System.Linq;

[Serializable]
public class DBArtwork
{

	// Constructors :

	public DBArtwork() { }

	/// <summary>
	/// Copies each argument into its matching field; datasLoadedBitmask, both textures and
	/// mediasById keep their defaults.
	/// </summary>
	public DBArtwork(uint id, string inventoryNr, string audioCode, string space, bool cartAvailable, string credits, string title, string longTitle, string authorInfo , string datation, string material, string origin, string reference, string illustration, string thumbnail)
	{
		_id	= id;
		_inventoryNr = inventoryNr;
		_audioCode = audioCode;
		_space = space;
		_cartAvailable = cartAvailable;
		_credits = credits;
		_title = title;
		_longTitle = longTitle;
		_authorInfo = authorInfo;
		_datation = datation;
		_material = material;
		_origin = origin;
		_reference = reference;
		_illustration = illustration;
		_thumbnail = thumbnail;
	}

	// Datas :
	[SerializeField]
	public uint _id;
	[SerializeField]
	public string _inventoryNr;
	[SerializeField]
	public string _audioCode;
	[SerializeField]
	public string _space;
	[SerializeField]
	public bool _cartAvailable;
	[SerializeField]
	public string _credits;
	[SerializeField]
	public string _title;
	[SerializeField]
	public string _longTitle;
	[SerializeField]
	public string _authorInfo;
	[SerializeField]
	public string _datation;
	[SerializeField]
	public string _material;
	[SerializeField]
	public string _origin;
	[SerializeField]
	public string _reference;
	[SerializeField]
	public string _illustration;
	[SerializeField]
	public string _thumbnail;
	/// <summary>
	/// Runtime bitmask of what has been loaded for this artwork, starting at 0 and kept out of XML.
	/// </summary>
	[XmlIgnore]
	public uint datasLoadedBitmask;

	public uint id			{ get { return (_id); } }
	public string inventoryNr		{ get { return (_inventoryNr); }}
	public string audioCode	{ get { return _audioCode; } }
	public string space			{ get { return _space; } }
	public bool cartAvailable { get { return _cartAvailable; } }
	public string credits		{ get { return _credits; } }
	public string title			{ get { return _title; } }
	public string longTitle		{ get { return _longTitle; } }
	public string authorInfo	{ get { return _authorInfo; } }
	public string datation		{ get { return _datation; } }
	public string material		{ get { return _material; } }
	public string origin		{ get { return _origin; } }
	public string reference		{ get { return _reference; } }
	
	public string illustration		{ get { return (_illustration); } }
	/// <summary>
	/// Runtime-only texture for the image named by illustration, never read from or written to XML.
	/// </summary>
	[XmlIgnore]
	public Texture2D illustrationTexture;

	public string thumbnail		{ get { return (_thumbnail); } }
	[XmlIgnore]
	public Texture2D thumbnailTexture;

	/// <summary>
	/// "Contenu multimedia"
	/// </summary>
	[XmlIgnore]
	public Dictionary<uint, Media> mediasById = new Dictionary<uint, Media>();
	[XmlIgnore]
	public List<Media> medias
	{
		// Builds a new list from the dictionary values on each call, so editing the returned list
		// does not touch mediasById, and the order follows dictionary enumeration rather than
		// media id.
		get { return mediasById.Select(kvp => kvp.Value).ToList(); }
	}

	// Imbricated enums and classes :

	public class Media
	{
		public enum Type
		{
			SIMPLE_AUDIO_COMMENT,
			CHAPTERED_AUDIO_COMMENT,
			TEASER,
			VIDEO,
			ANIMATION,
			TEXT,
		}

		public enum VisitType
		{
			OPEN_HOUSE,
			ARTWORK_ROUTE,
			MEDIA_ROUTE, 
		}

		// Constructors :

		public Media (uint id, Type type, VisitType visitType, int artworkId, string thumbnail)
		{
			_id			= id;
			_type		= type;
			_visitType	= visitType;
			_artworkId	= artworkId;
			_thumbnail	= thumbnail;
		}

		// Datas :

		protected uint _id;
		protected Type _type;
		protected VisitType _visitType;
		protected int _artworkId;
		protected string _thumbnail;

		// Accessors :

		public uint id					{ get { return (_id); } }

		/// <summary>
		/// Cast Out xml string exchanged with server to an element from Type enum.
		/// Choose from list = [ "SIMPLE_AUDIO_COMMENT", "CHAPTERED_AUDIO_COMMENT", "TEASER", "VIDEO", "ANIMATION", "TEXT" ].
		/// </summary>
		/// <param name="typeStr"></param>
		/// <returns></returns>
		public static Type getType(string typeStr)
		{
			// Uses exact, case-sensitive equality, so "video", " VIDEO" or null all fall through
			// to the exception.
			if (typeStr == "SIMPLE_AUDIO_COMMENT")
				return (Type.SIMPLE_AUDIO_COMMENT);
			if (typeStr == "CHAPTERED_AUDIO_COMMENT")
				return (Type.CHAPTERED_AUDIO_COMMENT);
			if (typeStr == "TEASER")
				return (Type.TEASER);
			if (typeStr == "VIDEO")
				return (Type.VIDEO);
			if (typeStr == "ANIMATION")
				return (Type.ANIMATION);
			if (typeStr == "TEXT")
				return (Type.TEXT);
			throw (new Exception("Unknown Media type value !"));
		}
		public Type type			{ get { return (_type); } }

		/// <summary>
		/// Cast Out xml string exchanged with server to an element from VisiteType enum.
		/// Choose from list = [ "OPEN_HOUSE", "ARTWORK_ROUTE", "MEDIA_ROUTE" ].
		/// </summary>
		/// <param name="visiteTypeStr"></param>
		/// <returns></returns>
		public static VisitType getVisitType(string visiteTypeStr)
		{
			// Same exact matching as getType; any other value, including null or an empty string,
			// throws.
			if (visiteTypeStr == "OPEN_HOUSE")
				return (VisitType.OPEN_HOUSE);
			if (visiteTypeStr == "ARTWORK_ROUTE")
				return (VisitType.ARTWORK_ROUTE);
			if (visiteTypeStr == "MEDIA_ROUTE")
				return (VisitType.MEDIA_ROUTE);
			throw (new Exception("Unknown Media visitType value !"));
		}
		public VisitType visitType	{ get { return (_visitType); } }

		public int artworkId		{ get { return (_artworkId); } }
		public string thumbnail		{ get { return (_thumbnail); } }

		/// <summary>
		/// Runtime-only image, separate from the thumbnail path string passed to the constructor.
		/// </summary>
		public Texture2D thumbnailTexture;

		// Lists and references :

		// Données multilingues

		// Langue média simple 
		public Dictionary<string, string> titleByLanguage = new Dictionary<string, string>();
		/// <summary>
		/// All three dictionaries are keyed by language code independently, so a language present
		/// in one may be absent from another and each needs its own lookup check.
		/// </summary>
		public Dictionary<string, string> descByLanguage = new Dictionary<string, string>();
		public Dictionary<string, string> fileByLanguage = new Dictionary<string, string>();

		// Langue média multi-chapitre
		public Dictionary<int, Chapter> chaptersByOrder = new Dictionary<int, Chapter>();

	}

	/// <summary>
	/// Stored by a Media in chaptersByOrder under its order value, which is fixed at construction
	/// and read-only afterwards.
	/// </summary>
	public class Chapter
	{
		// Constructeur :
		public Chapter (int order)
		{
			_order = order;
		}

		// Datas :
		protected int _order;
		// Accessors :
		public int order	{ get { return (_order); } }

		// Lists and references :
		public Dictionary<string, string> titleByLanguage = new Dictionary<string, string>();
		/// <summary>
		/// Both map a language code to a string; a chapter can have a title for a language with no
		/// file, or the reverse.
		/// </summary>
		public Dictionary<string, string> fileByLanguage = new Dictionary<string, string>();
	}

}
