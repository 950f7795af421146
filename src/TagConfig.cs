/*
 * Keeps tag names as static strings for tag lookups, such as the CollectContainer tag that
 * ShopManager uses to parent its collect popups.
 */
using UnityEngine;

public class TagConfig : MonoBehaviour
{
	public static readonly string Road = "Road";
	public static readonly string RoadMeshs = "RoadMeshs";
	public static readonly string UIManager = "UIManager";
	public static readonly string RoadContainer = "RoadContainer";
	public static readonly string CollectContainer = "CollectContainer";
	public static readonly string EnterDoor = "EnterDoor";
	public static readonly string ExitDoor = "ExitDoor";
	public static readonly string Obstacle = "Obstacle";
	public static readonly string Collect = "Collect";
	public static readonly string CollectBig = "CollectBig";
}
