/*
 * A Unity component that holds a named material list; GetMaterial returns null for any index
 * outside that list.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialList : MonoBehaviour {
	public string Name;
	public List<Material> Materials;

	public Material GetMaterial(int index)
	{
		Material mat = null;
		if(index >= 0 && index < Materials.Count)
			mat = Materials[index];
		return mat;
	}
}
