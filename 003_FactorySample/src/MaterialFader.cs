/*
 * Copies the color field into the named material color property every frame, in edit mode too, so
 * animating color animates the material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MaterialFader : MonoBehaviour
{
	public Material animatedMaterial;
	public string colorPropertyName;
	public Color color = Color.black;
	
	public void Update()
	{
		if (animatedMaterial == null || string.IsNullOrEmpty(colorPropertyName))
		{
			return;
		}

		animatedMaterial.SetColor(colorPropertyName, color);
	}
}
