using System;
using System.Collections.Generic;

/// <summary>
/// The artwork database, serialised in &lt;xmlFileName&gt;_&lt;LANG&gt;.xml (RALVETO_SerializedDBManager)
/// </summary>
[Serializable]
public class RALVETODatasConfig
{
    public List<DBArtwork> artworks = new List<DBArtwork>();
}
