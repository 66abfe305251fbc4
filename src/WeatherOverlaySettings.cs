/*
 * Asset, made from the Create menu, holding an overlay tint and a 0–1 saturation.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewWeatherOverlaySettings", menuName = "Weather Overlay Settings")]
public class WeatherOverlaySettings : ScriptableObject
{
	public Color OverlayColor = Color.white;
	[Range(0, 1)]
	public float Saturation = 1;
}
