/*
 * Asset type, creatable from the editor's ScriptableObject/RegionTileSet menu, that groups a
 * region's panel and tile prefabs, its crop tile prefab and its background gradient colours.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(menuName = "ScriptableObject/RegionTileSet")]
public class RegionTileSet : ScriptableObject
{
	public List<GameObject> SidePanels;
	public List<GameObject> Tiles;
	public GameObject CropTile;
	public Color BackgroundGradientTop;
	public Color BackgroundGradientBottom;
}
