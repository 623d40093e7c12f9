/*
 * Indexes artworks by id, inventory number and audio code, and routes by id and by type, then
 * answers lookups from those dictionaries. Every artwork lookup and getRoutes calls its Load
 * method before reading, while getRouteById reads routesById directly. A missing key gives null
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using Landenor.Helpers;
using UnityEngine;
using System.Linq;

public class RALVETO_DBManager : MonoBehaviour
{
	protected uint datasLoadedBitmask;
	/// <summary>
	/// Members reuse bit values: bit 0 is shared by LoadArtworks, LoadArtworkMedias and
	/// LoadRouteArtworks, and bit 1 by LoadSpacesTeasers and LoadRouteMedias, so a mask with bit 0
	/// set matches all three.
	/// </summary>
	protected enum DatasLoaded
	{
		LoadArtworks			= 0x01 << 0,
		LoadSpacesTeasers		= 0x01 << 1,

		LoadArtworkMedias		= 0x01 << 0,

		LoadRouteArtworks		= 0x01 << 0,

		LoadRouteMedias			= 0x01 << 1,
	}

	// Datas : 
	protected Dictionary<uint, DBArtwork> artworksById = new Dictionary<uint, DBArtwork>();
	protected Dictionary<string, DBArtwork> artworksByInventoryNr = new Dictionary<string, DBArtwork>();
	protected Dictionary<string, DBArtwork> artworksByAudioCode = new Dictionary<string, DBArtwork>();
	protected Dictionary<DBRoute.Type, List<DBRoute>> routesByType = new Dictionary<DBRoute.Type, List<DBRoute>>();
	protected Dictionary<uint, DBRoute> routesById = new Dictionary<uint, DBRoute>();
	protected Dictionary<string, string> teasersBySpace = new Dictionary<string, string>();

	// Accessors :
	public static RALVETO_SerializedDBManager Instance { get { return HelpersUnityDesignPatterns.SingletonSceneGameObjectWithComponent<RALVETO_SerializedDBManager>.Instance; } }


	public void Awake()
	{
	}

	#region Artworks

	public void LoadArtworks()
	{
	}

	/// <summary>
	/// Returns a fresh list of all artworks after calling LoadArtworks; order follows dictionary
	/// enumeration.
	/// </summary>
	public List<DBArtwork> artworks { get{ LoadArtworks(); return artworksById.Select(kvp => kvp.Value).ToList(); } }

	/// <param name="artworkId"></param>
	/// <returns></returns>
	public DBArtwork GetArtwork(uint artworkId)
	{
		LoadArtworks();
		if ( ! artworksById.ContainsKey(artworkId))
			return (null);
		return (artworksById[artworkId]);
	}

	/// <param name="inventoryNr"></param>
	/// <returns></returns>
	public DBArtwork GetArtwork(string inventoryNr)
	{
		LoadArtworks();
		// Dictionary.ContainsKey throws ArgumentNullException for a null key, so a null inventory
		// number throws here instead of returning null.
		if ( ! artworksByInventoryNr.ContainsKey(inventoryNr))
			return (null);
		return (artworksByInventoryNr[inventoryNr]);
	}

	/// <param name="audioCode"></param>
	/// <returns></returns>
	public DBArtwork GetArtworkByAudioCode(string audioCode)
	{
		LoadArtworks();
		if ( ! artworksByAudioCode.ContainsKey(audioCode))
			return (null);
		return (artworksByAudioCode[audioCode]);
	}

	/// <param name="space"></param>
	/// <returns></returns>
	public List<DBArtwork> GetArtworksInSpace(string space)
	{
		// Scans every artwork instead of using an index; string == means a null space matches
		// artworks whose space is null.
		LoadArtworks();
		return (
			artworksById
				.Where(kvp => kvp.Value.space == space)
				.Select(kvp => kvp.Value)
				.ToList()
			);
	}

	#endregion

	#region Medias

	/// <param name="artworkId"></param>
	public void LoadArtworkMedias(uint artworkId)
	{
	}

	#endregion


	#region Routes

	/// <param name="type"></param>
	public void LoadRoutes(DBRoute.Type type)
	{
	}

	/// <param name="routeId"></param>
	public void LoadRouteArtworks(uint routeId)
	{
	}

	/// <param name="routeId"></param>
	public void LoadRouteMedias(uint routeId)
	{
	}

	#endregion


	#region Accessors

	/// <summary>
	/// Returns a list of routes filtered by their type
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	public List<DBRoute> getRoutes(DBRoute.Type type)
	{
		LoadRoutes(type);
		if ( ! routesByType.ContainsKey(type))
			return (null);
		// Returns the stored list itself, so changes made by the caller show up in later calls.
		return (routesByType[type]);
	}

	public DBRoute getRouteById(uint id)
	{
		// Calls no Load method, so it sees only routes already present in routesById.
		if ( ! routesById.ContainsKey(id))
			return (null);
		return (routesById[id]);
	}


	#endregion
}
