/*
 * A crystal with an index and found flag. SetFound switches each material to a transparent shader
 * at foundAlpha.
 */
using UnityEngine;

public class Crystal : MonoBehaviour
{
	public int index = 0;
	public bool found = false;
	public float foundAlpha = 0.5f;

	// found in an earlier run: shown faded
	public void SetFound()
	{
		found = true;
		Material[] materials = GetComponent<Renderer>().materials;
		for (int i = 0; i < materials.Length; i++)
		{
			Color color = materials[i].color;
			color.a = foundAlpha;
			materials[i].shader = Shader.Find("Transparent/Diffuse");
			materials[i].color = color;
		}
	}
}
