/*
 * Asset holding a map's prefab, music, light colour, materials and foreground sprite, which
 * MapManager.LoadMap applies.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Map", menuName = "Data/MapData")]
public class MapDescriptor : ScriptableObject
{
    public GameObject prefab;
    public AudioClip mapClip;
    public Color lightColor;
    public Material backgroundMaterial;
    public Material groundMaterial;
    public Material exitGroundMaterial;

    public Sprite foregroundImage;
}
