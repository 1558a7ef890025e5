using UnityEngine;

/// <summary>
/// In-app purchases of the six ruby packs. The price strings are the store's localized prices;
/// with no store connected they keep the placeholder "-", and nothing is ever credited.
/// </summary>
public class IapHandler : MonoBehaviour
{
	private const string NoPrice = "-";

	public static string pack1Price = NoPrice;
	public static string pack2Price = NoPrice;
	public static string pack3Price = NoPrice;
	public static string pack4Price = NoPrice;
	public static string pack5Price = NoPrice;
	public static string pack6Price = NoPrice;
}
